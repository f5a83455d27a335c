using System;

namespace DALRETRO
{
    /// <summary>
    /// Шаг синхронизации справочников: процент выполнения и описание шага
    /// </summary>
    public class SyncStepChangedEventArgs : EventArgs
    {
        public SyncStepChangedEventArgs(int progress, string step)
        {
            Progress = progress;
            Step = step;
        }

        /// <summary>
        /// Процент выполнения (0..100)
        /// </summary>
        public int Progress { get; }

        /// <summary>
        /// Описание шага
        /// </summary>
        public string Step { get; }
    }
}
