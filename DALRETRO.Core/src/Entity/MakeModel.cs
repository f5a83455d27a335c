/*
 * Holds one model of a make, linked by MakeId, with its name, remark, branch, active flag and the
 * audit user ids and times.
 */
using System;

namespace DALRETRO.Core.Entity
{
    public class MakeModel
    {
        public int MakeModelId { get; set; }
        public int MakeId { get; set; }
        public string ModelName { get; set; }
        public string Remark { get; set; }
        public int BranchId { get; set; }
        public bool IsActive { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> LastUpdateDateTime { get; set; }
        /// <summary>
        /// The make's name is kept next to MakeId, but nothing in this class keeps the two matched.
        /// </summary>
        public string MakeName { get; set; }

    }
}
