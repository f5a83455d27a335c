/*
 * Describes one booklet by id and number, with optional start and end numbers, a remark, an active
 * flag, a branch id and audit fields; it carries no logic.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class Booklet
    {
        public int BookletId
        {
            get;
            set;
        }
        public string BookletNo
        {
            get;
            set;
        }
        /// <summary>
        /// BookletStartNo and BookletEndNo are nullable and independent, so either may be missing,
        /// and no order between them is checked here.
        /// </summary>
        public int? BookletStartNo
        {
            get;
            set;
        }
        public int? BookletEndNo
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
