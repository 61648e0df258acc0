using System.Runtime.InteropServices;
using System.Security;
using System.ComponentModel;

/// <summary>
///   Encapsulates a high resolution performance counter provided by Windows.
/// It is not available in very old CPUs.
/// </summary>
public class GameTimer
{
    public long last, now;
    private long freq;

    /// <summary>
    /// Retrieves the current value of the high-resolution performance counter,
    /// if one exists.
    /// </summary>
    /// <param name="lpPerformanceCount">
    /// When this method returns, contains the current performance-counter
    /// value, in counts.
    /// </param>
    /// <returns>
    /// If the installed hardware supports a high-resolution performance counter,
    /// then the return value is nonzero.</returns>

    [DllImport("Kernel32.dll"), SuppressUnmanagedCodeSecurity]
    static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

    /// <summary>
    /// Retrieves the frequency of the high-resolution performance counter,
    /// if one exists. The frequency cannot change while the system is running.
    /// </summary>
    /// <param name="lpFrequency">
    /// When this method returns, contains the current performance-counter
    /// frequency, in counts per second.
    /// </param>
    /// <returns>
    /// If the installed hardware supports a high-resolution performance counter,
    /// then the return value is nonzero.</returns>

    [DllImport("Kernel32.dll"), SuppressUnmanagedCodeSecurity]
    static extern bool QueryPerformanceFrequency(out long lpFrequency);

    /// <summary>
    /// Throws Win32Exception when the counter frequency is unavailable; last and now start equal.
    /// </summary>
    public GameTimer()
    {
        if (!QueryPerformanceFrequency(out freq))
            throw new Win32Exception();
        QueryPerformanceCounter(out last);
        QueryPerformanceCounter(out now);
    }

    public void Mark()
    {
        QueryPerformanceCounter(out last);
    }

    /// <summary>
    /// Seconds since the last Mark; 3,000,000 counts at 10 MHz is 0.3 s. It does not reset last.
    /// </summary>
    public float GetElapsedTime()
    {
        QueryPerformanceCounter(out now);
        return (float)(now - last) / freq;
    }
}
