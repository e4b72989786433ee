/*
 * Declares cdecl P/Invoke entry points into the FFTW native library. Each plan function returns an
 * opaque plan handle over input and output buffers given by the caller, Execute runs that plan,
 * and DestroyPlan releases it. Buffers come from AllocateMemory and go back through FreeMemory.
 */
using System;
using System.Runtime.InteropServices;

namespace RennoVex.Spectral.Fftw {
    internal static class Interop {
            /// <summary>
            /// The length is a byte count, so n complex doubles need n * 16 bytes.
            /// </summary>
            [DllImport("libfftw3-3.dll", EntryPoint="fftw_malloc", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
            internal extern static IntPtr AllocateMemory(int length);
            
            [DllImport("libfftw3-3.dll", EntryPoint="fftw_free", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
            internal extern static void FreeMemory(IntPtr memoryPointer);
            
            [DllImport("libfftw3-3.dll", EntryPoint="fftw_destroy_plan", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
            internal extern static void DestroyPlan(IntPtr plan);
            
            /// <summary>
            /// FFTW requires every plan to be destroyed before this resets its planner state.
            /// </summary>
            [DllImport("libfftw3-3.dll", EntryPoint="fftw_cleanup", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
            internal extern static void Cleanup();
            
            [DllImport("libfftw3-3.dll", EntryPoint="fftw_execute", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
            internal extern static void Execute(IntPtr plan);

            [DllImport("libfftw3-3.dll", EntryPoint="fftw_plan_dft_1d", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
            internal extern static IntPtr OneDimensionalComplexToComplex(
                int n, IntPtr input, IntPtr output, FftwDirection direction,
                FftwFlags flags
            );
            
            /// <summary>
            /// For n real inputs, the output holds n / 2 + 1 complex values.
            /// </summary>
            [DllImport("libfftw3-3.dll", EntryPoint="fftw_plan_dft_r2c_1d", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
            internal extern static IntPtr OneDimensionalRealToComplex(
                int n, IntPtr input, IntPtr output, FftwFlags flags
            );
            
            /// <summary>
            /// Here n is the real output length, and the input holds n / 2 + 1 complex values,
            /// which FFTW may overwrite.
            /// </summary>
            [DllImport("libfftw3-3.dll", EntryPoint="fftw_plan_dft_c2r_1d", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
            internal extern static IntPtr OneDimensionalComplexToReal(
                int n, IntPtr input, IntPtr output, FftwFlags flags
            );
    }
}
