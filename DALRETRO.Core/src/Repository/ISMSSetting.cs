namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    /// <summary>
    /// Declares a disposable contract for SMS settings, covering bool-returning writes, lookup and
    /// deletion by id, and branch-scoped text search and DataTable export.
    /// </summary>
    public interface ISMSSetting : IDisposable
    {
        bool AddSMSSetting(SMSSetting _SMSSetting);
        bool UpdateSMSSetting(SMSSetting _SMSSetting);
        /// <summary>
        /// Takes a setting id, unlike IEmailSetting.GetEmailSetting, which takes nothing.
        /// </summary>
        SMSSetting GetSMSSetting(int SMSSettingId);
        SMSSettingList GetSMSSettingList(string SearchText, int BranchId);
        bool DeleteSMSSetting(int SMSSettingId);
        DataTable SMSSettingList_Download(string SearchText, int BranchId);

    }
}
