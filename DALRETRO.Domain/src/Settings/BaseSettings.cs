/*
 * Reads and writes a settings object's public, simple-typed properties as one XML row, reaching
 * them by reflection. Load and Save both find the row through FindRow, keyed by user ID and
 * section. Save builds the XML first, then inserts a new row or marks the found one modified and
 * commits it in its own unit of work. Reset copies the values of a fresh instance over this one
 * and saves them, reusing the forAllUsers flag that the last Load or Save recorded.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using DALRETRO.Core;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Settings;

namespace DALRETRO.Domain.Settings
{
    /// <summary>
    /// A group of settings stored as XML in one Settings.UserSettings row per user and section.
    /// Every public read-write property of the derived class is one element of the root; Load
    /// applies the elements present and leaves the other properties at their defaults. With
    /// forAllUsers the row belongs to no user (UserID is Guid.Empty) and is shared by everyone;
    /// Load and Save of one group must pass the same flag.
    /// </summary>
    public abstract class BaseSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Written as a root attribute on Save; Load reads neither this attribute nor TypeName.
        /// </summary>
        private const int SerializerVersion = 1;

        protected readonly SessionManager SessionManager;
        protected readonly SettingsSection Section;
        /// <summary>
        /// Before any Load or Save it is false, so an early Reset writes to the current user's row.
        /// </summary>
        private bool lastForAllUsers;

        protected BaseSettings(SessionManager sessionManager, SettingsSection section)
        {
            SessionManager = sessionManager;
            Section = section;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Load and Reset assign through the derived setters, so they raise this event too,
            // once for each value that actually changes.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Load(bool forAllUsers = false)
        {
            lastForAllUsers = forAllUsers;
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                var entity = FindRow(unitOfWork, forAllUsers);
                // A missing row or empty XmlContent leaves every property as it is; nothing is
                // reset to its defaults.
                if (entity == null || string.IsNullOrEmpty(entity.XmlContent))
                    return;

                // Malformed XML throws from Parse, and the exception leaves Load.
                var root = XDocument.Parse(entity.XmlContent).Root;
                if (root == null)
                    return;

                foreach (var property in GetSettingProperties())
                {
                    var element = root.Element(property.Name);
                    // An absent element keeps the current value, so loading onto an instance
                    // changed earlier does not restore that property's default.
                    if (element == null)
                        continue;
                    property.SetValue(this, Converter.ConvertFromString(element.Value, property.PropertyType), null);
                }
            }
        }

        public void Save(bool forAllUsers = false)
        {
            lastForAllUsers = forAllUsers;
            var root = new XElement("Root",
                new XAttribute("SerializerVersion", SerializerVersion),
                new XAttribute("TypeName", GetType().FullName));
            foreach (var property in GetSettingProperties())
            {
                var value = property.GetValue(this, null);
                // A null value writes no element. On Load that property then keeps its default, so
                // null round-trips only where the default is null.
                if (value != null)
                    root.Add(new XElement(property.Name, Converter.ConvertToString(value)));
            }

            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                var repository = unitOfWork.GenericRepository<UserSettings>();
                var entity = FindRow(unitOfWork, forAllUsers);
                // If several rows match, FindRow returns the first, and only that row is updated.
                if (entity == null)
                {
                    entity = new UserSettings
                    {
                        UserID = GetUserId(forAllUsers),
                        Section = (int)Section
                    };
                }
                else
                {
                    // FindRow set Unchanged; Modified marks the existing row as changed for
                    // SaveObject.
                    entity.State = PersistentState.Modified;
                }

                // The whole content is replaced, so elements of properties that are now null
                // disappear from the row.
                entity.XmlContent = new XDocument(root).ToString();
                repository.SaveObject(entity);
                unitOfWork.SaveChanges();
            }
        }

        /// <summary>
        /// Restores the defaults of a new instance and saves them where they were last loaded from.
        /// </summary>
        public virtual void Reset()
        {
            // Needs a public constructor that takes only a SessionManager; without one, Activator
            // throws.
            var defaults = (BaseSettings)Activator.CreateInstance(GetType(), SessionManager);
            foreach (var property in GetSettingProperties())
                property.SetValue(this, property.GetValue(defaults, null), null);
            // Saves even when no value differed from its default.
            Save(lastForAllUsers);
        }

        private UserSettings FindRow(IUnitOfWork unitOfWork, bool forAllUsers)
        {
            // With no current user this is Guid.Empty, the same key as the shared row.
            var userId = GetUserId(forAllUsers);
            var section = (int)Section;
            var entity = unitOfWork.GenericRepository<UserSettings>()
                .GetAll()
                .FirstOrDefault(x => x.UserID == userId && x.Section == section);
            if (entity != null)
                entity.State = PersistentState.Unchanged;
            return entity;
        }

        private Guid GetUserId(bool forAllUsers)
        {
            if (forAllUsers)
                return Guid.Empty;
            var user = SessionManager.UserManager.CurrentUser;
            return user == null ? Guid.Empty : user.ID;
        }

        private PropertyInfo[] GetSettingProperties()
        {
            // Computed again on every call. Only types that Converter.IsSimpleType accepts take
            // part in Load and Save.
            return GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
                            && p.GetSetMethod() != null && Converter.IsSimpleType(p.PropertyType))
                .ToArray();
        }
    }
}
