/*
 * Forwards e-mail setting operations to an EmailSettingDL created for each EmailSettingBL instance
 * and returns each IEmailSetting result unchanged.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;

namespace DALRETRO.BAL
{
    public class EmailSettingBL
    {
        private IEmailSetting _EmailSetting;

        public EmailSettingBL()
        {
            this._EmailSetting = new EmailSettingDL();
        }

        public bool AddEmailSetting(EmailSetting _EmailSettings)
        {
            return _EmailSetting.AddEmailSetting(_EmailSettings);
        }

        public bool UpdateEmailSetting(EmailSetting _EmailSettings)
        {
            return _EmailSetting.UpdateEmailSetting(_EmailSettings);
        }

        /// <summary>
        /// Takes no id, so which setting comes back is decided by the data layer alone. Deletion,
        /// in contrast, needs an explicit id.
        /// </summary>
        public EmailSetting GetEmailSetting()
        {
            return _EmailSetting.GetEmailSetting();
        }

        public bool DeleteEmailSetting(int EmailSettingId)
        {
            return _EmailSetting.DeleteEmailSetting(EmailSettingId);
        }
    }
}
