/*
 * Wraps a list of SMSSetting records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class SMSSettingList
    {
        public IList<SMSSetting> SMSSettingLists { get; set; }
    }
}
