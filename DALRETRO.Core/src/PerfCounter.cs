using System.Diagnostics;

namespace DALRETRO.Core
{
    /// <summary>
    /// Measures the time between Start and Finish.
    /// </summary>
    public class PerfCounter
    {
        private readonly Stopwatch stopwatch = new Stopwatch();

        public void Start()
        {
            stopwatch.Restart();
        }

        /// <summary>
        /// Stops the measurement and returns the seconds since Start.
        /// </summary>
        public double Finish()
        {
            stopwatch.Stop();
            return stopwatch.Elapsed.TotalSeconds;
        }
    }
}
