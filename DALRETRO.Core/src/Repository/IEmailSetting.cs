/*
 * Declares a disposable contract for email settings. Listing filters by text and branch, and there
 * is no uniqueness check or export.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;

    public interface IEmailSetting :IDisposable
    {
        #region EmailSetting

        bool AddEmailSetting(EmailSetting _EmailSetting);
        bool UpdateEmailSetting(EmailSetting _EmailSetting);
        /// <summary>
        /// Takes no id or branch, unlike GetEmailSettingList and DeleteEmailSetting.
        /// </summary>
        EmailSetting GetEmailSetting();
        EmailSettingList GetEmailSettingList(string SearchText, int BranchId);
        bool DeleteEmailSetting(int EmailSettingId);
        #endregion
    }
}
