/*
 * Holds a licence type with a name, remark, active flag, branch id and nullable audit fields; it
 * carries no logic.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class LicenseType
    {
        /// <summary>
        /// Employee stores a licence type as LicenceTypeId, a nullable int, while the id here is
        /// non-nullable and reads 0 when unset.
        /// </summary>
        public int LicenseTypeId
        {
            get;
            set;
        }
        public string LicenseTypeName
        {
            get;
            set;
        }
        public string Remark
        {
            get;
            set;
        }
        public bool IsActive
        {
            get;
            set;
        }
        public int BranchId
        {
            get;
            set;
        }
        public int? UserId
        {
            get;
            set;
        }
        public DateTime? InsertedDateTime
        {
            get;
            set;
        }
        public int? UpdateUserId
        {
            get;
            set;
        }
        public DateTime? LastUpdateDateTime
        {
            get;
            set;
        }
    }

    
}
