using System;

namespace Sector.Registry.Models
{
    /// <summary>
    /// Progress of a long registry operation. Setting State or Percent raises ProgressChanged on
    /// the thread that set it.
    /// </summary>
    public class RegistryProgress
    {
        private string state;
        private int percent;

        public event EventHandler ProgressChanged;

        public string State
        {
            get => state;
            set
            {
                state = value;
                OnProgressChanged();
            }
        }

        /// <summary>
        /// 0 to 100.
        /// </summary>
        public int Percent
        {
            get => percent;
            set
            {
                percent = value;
                OnProgressChanged();
            }
        }

        protected virtual void OnProgressChanged()
        {
            ProgressChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
