// Stand-in for ToastNotifications' notification base class (written from DALRETRO's Notification).
// It holds the message and options; there is no notifier here to show or close it.
namespace ToastNotifications.Core
{
    public abstract class NotificationBase
    {
        protected NotificationBase(string message, MessageOptions options)
        {
            Message = message;
            Options = options;
        }

        public string Message { get; }

        public MessageOptions Options { get; }

        /// <summary>The control that shows this notification.</summary>
        public abstract NotificationDisplayPart DisplayPart { get; }

        /// <summary>Closes the notification; the stand-in has no display to remove it from.</summary>
        public virtual void Close()
        {
        }
    }
}
