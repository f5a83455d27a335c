using System;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// A long data transformation that reports its current step and how far it has gone, for a
    /// progress window.
    /// </summary>
    public interface IDataTransormatorService
    {
        /// <summary>
        /// Raised after StepName or Percent changed, possibly from a worker thread.
        /// </summary>
        event EventHandler ProgressChanged;

        string StepName { get; }

        /// <summary>
        /// Progress from 0 to 100.
        /// </summary>
        int Percent { get; }
    }
}
