/*
 * Wraps a list of EmailSetting items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class EmailSettingList
    {
        public IList<EmailSetting> EmailSettingLists
        {
            get;
            set;
        }
    }
}
