namespace DALRETRO.Domain.Models.Settings
{
    using System;

    /// <summary>
    /// User settings for one section, stored as XML text.
    /// </summary>
    public class UserSettings : EntityBase
    {
        /// <summary>
        /// Пользователь
        /// </summary>
        public Guid UserID { get; set; }

        /// <summary>
        /// Ид. секции
        /// </summary>
        public int Section { get; set; }

        /// <summary>
        /// Настройки
        /// </summary>
        public string XmlContent { get; set; }
    }
}
