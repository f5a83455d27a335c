/*
 * A per-user grid layout record holding the user's ID, a scheme number and an XML string, each
 * raising PropertyChanged only on a real change. An unmapped User reference feeds UserID.
 */
namespace DALRETRO.Domain.Models.Settings
{
    #region using

    using DALRETRO.Domain.Models.Authorize;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    #endregion

    /// <summary>
    /// GridLayout
    /// </summary>
    public class GridLayout : EntityBase
    {
        private System.Guid userID;
        public System.Guid UserID
        {
            get { return userID; }
            set
            {
                if (userID == value)
                    return;
                userID = value;
                OnPropertyChanged("UserID");
            }
        }
        private int sсhemeId;
        public int SсhemeID
        {
            get { return sсhemeId; }
            set
            {
                if (sсhemeId == value)
                    return;
                sсhemeId = value;
                OnPropertyChanged("SсhemeID");
            }
        }
        /// <summary>
        /// XMLData is kept as an opaque string, and nothing here parses or validates it.
        /// </summary>
        private string xmlData;
        public string XMLData
        {
            get { return xmlData; }
            set
            {
                if (xmlData == value)
                    return;
                xmlData = value;
                OnPropertyChanged("XMLData");
            }
        }
        /// <summary>
        /// Not persisted. Setting a non-null user copies its ID into UserID, which raises that
        /// notification. Setting null clears the reference but leaves UserID as it was.
        /// </summary>
        private User user;
        [NotMapped]
        public User User
        {
            get { return user; }
            set
            {
                user = value;
                if (user != null)
                {
                    UserID = user.ID;
                }
            }
        }

    }
}
