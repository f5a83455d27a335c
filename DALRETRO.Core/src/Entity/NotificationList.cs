/*
 * Wraps a list of Notification records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class NotificationList
    {
        public IList<Notification> NotificationLists { get; set; }
    }
}
