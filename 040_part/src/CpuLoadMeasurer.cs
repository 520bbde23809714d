using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

/// <summary> This class gives the possibility to get a cpu load information (processor time). </summary>
public class CpuLoadMeasurer
{
    private readonly PerformanceCounter _cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");

    /// <summary>
    /// _lastMeasureTime starts at MinValue, so the first call always measures.
    /// </summary>
    private DateTime _lastMeasureTime;
    private float _lastMeasureValue;
    private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

    /// <summary> Return the current cpu load. This methods is thread safe. </summary>
    public async Task<float> MeasureAsync()
    {
        // to protect a refresh callback from being called too frequently
        if ((DateTime.Now - _lastMeasureTime).TotalMilliseconds > 100)
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                if ((DateTime.Now - _lastMeasureTime).TotalMilliseconds > 100)
                {
                    // The first reading of a processor-time counter is always 0. It needs a second
                    // sample taken an interval later, which is why there is a one-second delay
                    // between the two reads.
                    _cpuCounter.NextValue();
                    await Task.Delay(1000).ConfigureAwait(false);
                    _lastMeasureValue = _cpuCounter.NextValue();
                    _lastMeasureTime = DateTime.Now;
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        return _lastMeasureValue;
    }
}
