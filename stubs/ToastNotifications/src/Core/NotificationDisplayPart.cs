// Stand-in for ToastNotifications' base of a notification's display control (written from DALRETRO's NotificationDisplayPart).
using System.Windows.Controls;

namespace ToastNotifications.Core
{
    public class NotificationDisplayPart : UserControl
    {
        /// <summary>Makes the notification the control's data context.</summary>
        public void Bind(NotificationBase notification)
        {
            DataContext = notification;
        }
    }
}
