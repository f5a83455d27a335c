/*
 * Contract for a toast notification: its text, caption, ToastNotifications message options, and a
 * method returning an owner Window.
 */
using System.Windows;
using ToastNotifications.Core;

namespace DALRETRO.Notifications {
    public interface INotification {
        string Message { get; }
        string Caption { get; }
        MessageOptions Options { get; }
        Window GetOwnerFromTag();
    }
}
