// STAND-IN: a simulated EDAQ530C unit behind the FTDI stand-in. It answers the
// commands as ../../../shared/EDAQ530-PROTOCOL.md (README: "Device stand-in") says
// the program's Edaq530 driver expects; it is not anybody's firmware.
// Its inputs are plain functions of time: a 1 Hz sine across mid-scale on A,
// a 0.1 Hz sine on B and a steady 1 V on C.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace FTD2XX_NET
{
  /// <summary>
  /// A simulated EDAQ530C: echoes commands, reports its ID and timing, measures and streams.
  /// </summary>
  public class SimulatedEdaq530
  {
    #region Constants

    public const string Id = "EDAQ530C simulated unit v1.0";
    public const double ClockRate = 2041666.666666666;
    public const double FullScale = 3.3;
    private const byte Escape = 0x1B;

    #endregion

    #region Fields

    private enum State { Idle, Command, Parameters, Info, Streaming }

    private readonly object syncRoot = new object();
    private readonly Queue<byte> output = new Queue<byte>();
    private readonly Stopwatch clock = Stopwatch.StartNew();
    private readonly List<byte> parameters = new List<byte>();
    private State state = State.Idle;
    private byte command;
    private int infoIndex;
    private ushort reload = 58730;          // 100 Hz per channel at one average
    private byte averagesCode;
    private double streamStart;
    private long scansSent;
    private byte[] selectors = new byte[3];
    private byte ledMode;
    private byte pullUps;

    #endregion

    #region Public members

    /// <summary>
    /// Scans per second (one value of each channel) at the timing set.
    /// </summary>
    public double ScanRate
    {
      get { lock (syncRoot) return ClockRate / (65536 - reload) / (1 << averagesCode) / 3; }
    }

    public bool IsStreaming
    {
      get { lock (syncRoot) return state == State.Streaming; }
    }

    /// <summary>
    /// The channel selectors, IR LED mode and pull-up bits last sent (@C, @E, @P).
    /// </summary>
    public byte[] Selectors { get { lock (syncRoot) return (byte[])selectors.Clone(); } }
    public byte LedMode { get { lock (syncRoot) return ledMode; } }
    public byte PullUps { get { lock (syncRoot) return pullUps; } }

    /// <summary>
    /// The input voltages of channels A, B and C at time t (seconds since the port was opened).
    /// </summary>
    public static double[] GetInputs(double t)
    {
      return new double[] {
        FullScale / 2 + 1.2 * Math.Sin(2 * Math.PI * t),
        FullScale / 2 + 0.8 * Math.Sin(2 * Math.PI * 0.1 * t),
        1.0 };
    }

    /// <summary>
    /// Number of bytes waiting for the host.
    /// </summary>
    public int Available
    {
      get
      {
        lock (syncRoot)
        {
          Stream();
          return output.Count;
        }
      }
    }

    /// <summary>
    /// Moves up to count waiting bytes into the buffer; returns how many.
    /// </summary>
    public int Take(byte[] buffer, int count)
    {
      lock (syncRoot)
      {
        Stream();
        int n = Math.Min(count, output.Count);
        for (int i = 0; i < n; i++) buffer[i] = output.Dequeue();
        return n;
      }
    }

    public void Purge()
    {
      lock (syncRoot) output.Clear();
    }

    /// <summary>
    /// Takes one byte from the host.
    /// </summary>
    public void Receive(byte b)
    {
      lock (syncRoot)
      {
        switch (state)
        {
          case State.Streaming:
            if (b == Escape)
            {
              Stream();
              state = State.Idle;
            }
            break;
          case State.Info:
            if (infoIndex < Id.Length) output.Enqueue((byte)Id[infoIndex++]);
            else
            {
              output.Enqueue(b);
              state = State.Idle;
            }
            break;
          case State.Idle:
            output.Enqueue(b);
            if (b == '@') state = State.Command;
            break;
          case State.Command:
            output.Enqueue(b);
            command = b;
            parameters.Clear();
            state = State.Parameters;
            if (ParameterCount(b) == 0) Execute();
            break;
          case State.Parameters:
            output.Enqueue(b);
            parameters.Add(b);
            if (parameters.Count >= ParameterCount(command)) Execute();
            break;
        }
      }
    }

    #endregion

    #region Non-public members

    private static int ParameterCount(byte command)
    {
      switch ((char)command)
      {
        case 'f': case 'C': return 3;
        case 'M': case 'E': case 'P': return 1;
        default: return 0;
      }
    }

    private void Execute()
    {
      state = State.Idle;

      switch ((char)command)
      {
        case 'I':
          infoIndex = 0;
          state = State.Info;
          break;
        case 'Q':
          output.Enqueue((byte)(reload >> 8));
          output.Enqueue((byte)reload);
          output.Enqueue(averagesCode);
          break;
        case 'f':
          averagesCode = (byte)(parameters[0] & 3);
          int rate = Math.Max(1, parameters[1] * 256 + parameters[2]);
          int ticks = (int)Math.Round(ClockRate / (rate * (1 << averagesCode)));
          reload = (ushort)(65536 - Math.Min(65535, Math.Max(1, ticks)));
          break;
        case 'M':
          // the sums of n conversions of each input, all taken now
          foreach (var sum in GetSums(clock.Elapsed.TotalSeconds, Math.Max(1, (int)parameters[0]))) Enqueue(sum);
          break;
        case 'S':
          streamStart = clock.Elapsed.TotalSeconds;
          scansSent = 0;
          state = State.Streaming;
          break;
        case 'C':
          selectors = parameters.ToArray();
          break;
        case 'E':
          ledMode = parameters[0];
          break;
        case 'P':
          pullUps = parameters[0];
          break;
      }
    }

    /// <summary>
    /// Queues the scans that fall due by now while streaming.
    /// </summary>
    private void Stream()
    {
      if (state != State.Streaming) return;

      double rate = ScanRate;
      long due = (long)((clock.Elapsed.TotalSeconds - streamStart) * rate);

      for (; scansSent < due; scansSent++)
        foreach (var sum in GetSums(streamStart + scansSent / rate, 1 << averagesCode)) Enqueue(sum);
    }

    /// <summary>
    /// The sums of a number of twelve bit conversions of each input at time t.
    /// </summary>
    private int[] GetSums(double t, int number)
    {
      var inputs = GetInputs(t);
      var sums = new int[3];
      for (int c = 0; c < 3; c++)
      {
        int conversion = (int)Math.Round(inputs[c] / FullScale * 4096);
        sums[c] = Math.Min(4095, Math.Max(0, conversion)) * number;
      }
      return sums;
    }

    private void Enqueue(int value)
    {
      output.Enqueue((byte)(value >> 8));
      output.Enqueue((byte)value);
    }

    #endregion
  }
}
