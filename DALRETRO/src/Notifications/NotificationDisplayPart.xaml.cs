/*
 * Code-behind for the toast view: it loads its XAML, then binds itself to the given notification,
 * and Notification.DisplayPart creates it once per notification.
 */
using System.Windows.Controls;

using ToastNotifications.Core;

namespace DALRETRO.Notifications
{
    /// <summary>
    /// Логика взаимодействия для NotificationDisplayPart.xaml
    /// </summary>
    public partial class NotificationDisplayPart : ToastNotifications.Core.NotificationDisplayPart
    {
        public NotificationDisplayPart(Notification notification)
        {
            InitializeComponent();
            this.Bind(notification);
        }
    }
}
