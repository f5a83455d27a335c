/*
 * Toast notification model for the ToastNotifications library that adds a caption with change
 * notification, commands for clicking and closing, and a way to recover the owning window. The
 * view is created on the first access to DisplayPart and then reused, and Close runs the base
 * close only once.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

using ToastNotifications.Core;

namespace DALRETRO.Notifications
{
    public class Notification : NotificationBase, INotifyPropertyChanged, INotification
    {
        NotificationDisplayPart _displayPart;

        public Notification(string message,
            string caption,
            MessageOptions options) :
            base(message, options)
        {
            Caption = caption;
        }

        /// <summary>
        /// Cached so that the library gets the same view on every access.
        /// </summary>
        public override ToastNotifications.Core.NotificationDisplayPart DisplayPart =>
            _displayPart ?? (_displayPart = new NotificationDisplayPart(this));

        public ICommand NotificationCommand
        {
            get
            {
                // A new command is built on each read; clicking calls NotificationClickAction and
                // does nothing when it is not set.
                return new RelayCommand(_ =>
                {
                    Options.NotificationClickAction?.Invoke(this);
                });
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return new RelayCommand(_ =>
                {
                    Options.CloseClickAction?.Invoke(this);
                });
            }
        }

        public int Id { get; }

        string _caption;
        public string Caption
        {
            get { return _caption; }
            set
            {
                // No event is raised when the value is unchanged.
                if (_caption == value) return;
                _caption = value;
                OnPropertyChanged(nameof(Caption));
            }
        }

        /// <summary>
        /// Возвращает окно из тега уведомления.
        /// </summary>
        /// <returns>Окно или null.</returns>
        public Window GetOwnerFromTag()
        {
            // Null when Options is null, when Tag holds no WeakReference<Window>, or when the
            // window has already been collected.
            if (!(Options?.Tag is WeakReference<Window> windowReference)
                 || !windowReference.TryGetTarget(out Window targetWindow))
                return null;
            else
                return targetWindow;
        }

        /// <summary>
        /// Закрывается ли
        /// </summary>
        public bool IsClosing { get; private set; }

        /// <summary>
        /// Закрыть.
        /// </summary>
        public override void Close()
        {
            if (!IsClosing)
            {
                // Set before base.Close so that a Close call made while closing returns at once.
                IsClosing = true;
                base.Close();
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
