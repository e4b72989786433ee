/*
 * Generic arithmetic over T: zero, add, subtract, multiply and divide by T or int, conjugate, and
 * squared magnitude as a double.
 */
using System.Diagnostics.CodeAnalysis;

namespace RennoVex.Mathematics.Arithmetics
{
    public interface ICalculator<T>
    {
        T Zero { get; }

        double AbsoluteValueSquared(T a);

        T Add(T a, T b);

        T Conjugate(T a);

        T Subtract(T a, T b);

        T Multiply(T a, T b);

        T Multiply(T a, int b);

        T Divide(T a, T b);

        T Divide(T a, int b);
    }
}
