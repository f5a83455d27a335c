/*
 * Relays SMS setting add, update, fetch, list, download and delete calls to an SMSSettingDL
 * through ISMSSetting, returning each result untouched. There is no uniqueness check. Arguments,
 * including nulls, reach the data layer as given.
 */
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.BAL
{
   public class SMSSettingBL
    {
        ISMSSetting _SMSSetting;
        public SMSSettingBL()
        {
            // Fixed at construction; changing the implementation means editing this line.
            _SMSSetting = new SMSSettingDL();
        }

        public bool AddSMSSetting(SMSSetting _SMSSettings)
        {
            return _SMSSetting.AddSMSSetting(_SMSSettings);
        }

        public bool UpdateSMSSetting(SMSSetting _SMSSettings)
        {
            return _SMSSetting.UpdateSMSSetting(_SMSSettings);
        }

        public SMSSetting GetSMSSetting(int SMSSettingId)
        {
            return _SMSSetting.GetSMSSetting(SMSSettingId);
        }

        /// <summary>
        /// Search text and branch go on unchanged; how an empty search string is treated is left to
        /// SMSSettingDL.
        /// </summary>
        public SMSSettingList GetSMSSettingList(string SearchText, int BranchId)
        {
            return _SMSSetting.GetSMSSettingList(SearchText, BranchId);
        }


        /// <summary>
        /// Same filters as GetSMSSettingList, but the result is a DataTable instead of the
        /// SMSSettingList entity.
        /// </summary>
        public DataTable SMSSettingList_Download(string SearchText, int BranchId)
        {
            return _SMSSetting.SMSSettingList_Download(SearchText, BranchId);
        }

        public bool DeleteSMSSetting(int SMSSettingId)
        {
            return _SMSSetting.DeleteSMSSetting(SMSSettingId);
        }
    }
}
