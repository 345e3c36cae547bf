/*
 * Measures elapsed time with the Windows high-resolution counter through Kernel32 calls. The
 * constructor reads the counter frequency, and Start and Stop each record a raw tick count.
 * Duration divides their difference by the frequency.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;



namespace RGSS_XNA
{
    class HiPerfTimer
    {
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(
           out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(
           out long lpFrequency);


        private long startTime;
        private long stopTime;
        private long freq;
        internal int timerValue;
        private int timerUpdate;


        internal HiPerfTimer()
        {
            startTime = 0;
            stopTime = 0;
            freq = 0;

            // Throws Win32Exception when the system reports no high-resolution counter.
            if (QueryPerformanceFrequency(out freq) == false)
            {
                // high-performance counter not supported 
                throw new Win32Exception();
            }
        }

        internal long Start()
        {
            QueryPerformanceCounter(out startTime);
            return startTime;
        }

        internal long Stop()
        {
            QueryPerformanceCounter(out stopTime);
            return stopTime;
        }

        //Returns the duration of the timer (in seconds)
        internal double Duration
        {
            get
            {
                // Example: with freq 10,000,000 and a stop-start difference of 5,000,000 ticks,
                // Duration is 0.5 seconds. Both Start and Stop must have run first, or a zero
                // field enters the difference.
                return (double)(stopTime - startTime) / (double)freq;
            }
        }

        internal long Frequency
        {
            get
            {
                // Re-queries the frequency on each read and overwrites the stored freq that
                // Duration uses.
                QueryPerformanceFrequency(out freq);
                return freq;
            }
        }

        public void FPSUpdate()
        {
        }

        public void TimeUpdate()
        {
        }



    }
}
