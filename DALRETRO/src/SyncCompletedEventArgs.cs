using System;
using Cat.Desktop.SDK.Services;

namespace DALRETRO
{
    /// <summary>
    /// Окончание синхронизации справочников: null — успешно, иначе вид сбоя
    /// </summary>
    public class SyncCompletedEventArgs : EventArgs
    {
        public SyncCompletedEventArgs(UpdateFailureType? updateFailureType)
        {
            UpdateFailureType = updateFailureType;
        }

        /// <summary>
        /// Вид сбоя или null при успешной синхронизации
        /// </summary>
        public UpdateFailureType? UpdateFailureType { get; }
    }
}
