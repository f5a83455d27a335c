using System;

namespace DALRETRO
{
    /// <summary>
    /// Выбор другой страницы в постраничном выводе (номера страниц с 1)
    /// </summary>
    public class SelectedPageChangedEventArgs : EventArgs
    {
        public SelectedPageChangedEventArgs(int oldPosition, int newPosition)
        {
            OldPosition = oldPosition;
            NewPosition = newPosition;
        }

        public int OldPosition { get; }

        public int NewPosition { get; }
    }
}
