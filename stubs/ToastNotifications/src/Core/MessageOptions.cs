// Stand-in for ToastNotifications' per-message options (written from DALRETRO's CatSyncService and Notification).
using System;

namespace ToastNotifications.Core
{
    public class MessageOptions
    {
        public bool FreezeOnMouseEnter { get; set; }

        public bool UnfreezeOnMouseLeave { get; set; }

        public bool ShowCloseButton { get; set; }

        /// <summary>Run by the notification's own click command.</summary>
        public Action<NotificationBase> NotificationClickAction { get; set; }

        /// <summary>Run by the notification's own close command.</summary>
        public Action<NotificationBase> CloseClickAction { get; set; }

        /// <summary>Any value the caller wants to carry with the message.</summary>
        public object Tag { get; set; }
    }
}
