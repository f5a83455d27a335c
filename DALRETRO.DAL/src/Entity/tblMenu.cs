/*
 * Menu entry with parent id, names, URL, icon, description, active flag and audit fields. It has
 * no branch id.
 */
namespace DALRETRO.DAL.Entity
{
    using System;
    
    public class tblMenu
    {
        public int MenuId { get; set; }
        /// <summary>
        /// ParentMenuId is a non-nullable int, so every entry carries some parent value.
        /// </summary>
        public int ParentMenuId { get; set; }
        public string MenuName { get; set; }
        public string MenuName_FR { get; set; }
        public string MenuURL { get; set; }
        public string MenuIcon { get; set; }
        public string MenuDescription { get; set; }
        public bool IsActive { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> InsertedDateTime { get; set; }
        public Nullable<int> UpdateUserId { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
    }
}
