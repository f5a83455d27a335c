/*
 * Reads and writes user-defined field settings through a unit of work. It turns off user tips by
 * changing the session's tip settings and saving them at once. It also reads the largest allowed
 * length of an entity's string property from the Entity Framework conceptual model and caches it
 * by type and property name. GetUserFields goes to the database on every call, so CreateUserField
 * and UserFieldIsUnique both check against the rows stored at that moment.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Domain.Settings;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Настройки пользователя: пользовательские поля, подсказки; сведения о модели данных
    /// </summary>
    public static partial class Context
    {
        #region ===== Пользовательские поля =====

        /// <summary>
        /// Пользовательские поля из базы в порядке показа
        /// </summary>
        public static List<UserFieldSettings> GetUserFields()
        {
            return WithUnitOfWork(u => u.GenericRepository<UserFieldSettings>().GetAll().OrderBy(f => f.OrderIndex).ToList());
        }

        /// <summary>
        /// Новое (не записанное) пользовательское поле с именем, которого ещё нет: UserField1, UserField2...
        /// </summary>
        public static UserFieldSettings CreateUserField()
        {
            // The first free number is taken, so with UserField1 and UserField3 stored the new
            // name is UserField2. The name match is exact and case-sensitive.
            var fields = GetUserFields();
            var number = 1;
            while (fields.Any(f => f.FieldName == UserFieldNamePrefix + number))
                number++;

            // OrderIndex goes after the largest stored one: indexes 1, 2, 5 give 6, and no fields
            // give 1. The field is only built here and is stored only when passed to
            // SaveUserField.
            return new UserFieldSettings
            {
                FieldName = UserFieldNamePrefix + number,
                FieldType = UserColumnType.String,
                IsVisible = true,
                OrderIndex = fields.Count == 0 ? 1 : fields.Max(f => f.OrderIndex) + 1
            };
        }

        private const string UserFieldNamePrefix = "UserField";

        public static void SaveUserField(UserFieldSettings field)
        {
            WithUnitOfWork(u =>
            {
                u.GenericRepository<UserFieldSettings>().SaveObject(field);
                return u.SaveChanges();
            });
        }

        public static void RemoveUserField(UserFieldSettings field)
        {
            // Delete is called on the field first, and SaveUserField then saves it. Removal uses
            // the same repository save as an edit, not a separate delete call.
            field.Delete();
            SaveUserField(field);
        }

        /// <summary>
        /// Нет ли уже поля с таким заголовком (без учёта регистра)
        /// </summary>
        public static bool UserFieldIsUnique(string caption)
        {
            // Both captions are trimmed before a culture-aware, case-insensitive comparison, so "
            // Name " matches "name". A null caption matches a stored null caption but not an empty
            // one.
            return !GetUserFields().Any(f => string.Equals(f.Caption?.Trim(), caption?.Trim(), StringComparison.CurrentCultureIgnoreCase));
        }

        #endregion

        #region ===== Подсказки =====

        /// <summary>
        /// This is read through the session on each access, so SessionManager must be set before
        /// any tip method runs.
        /// </summary>
        private static TipsSettings Tips => SessionManager.UserSettingsManager.TipsSettings;

        public static void HideFilterTip()
        {
            // Every tip method changes one flag and saves the tip settings right away, without
            // waiting for another save.
            Tips.IsVisibleFilterTip = false;
            Tips.Save();
        }

        public static void HideGroupingTip()
        {
            Tips.IsVisibleGropingTip = false;
            Tips.Save();
        }

        public static void HideGroupingTip2()
        {
            Tips.IsVisibleGropingTip2 = false;
            Tips.Save();
        }

        public static void HideMergeConsignorsTip()
        {
            Tips.IsVisibleMergeConsignorsTip = false;
            Tips.Save();
        }

        public static void SetVisibilityDbOptimizationTip(bool isVisible)
        {
            Tips.IsVisibleDbOptimizationTip = isVisible;
            Tips.Save();
        }

        #endregion

        #region ===== Модель данных =====

        /// <summary>
        /// Holds one entry per "TypeName.PropertyName", so the model metadata is read once per
        /// property. Types with the same short name in different namespaces share an entry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, int> maxLengths = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// Наибольшая длина строкового свойства сущности по модели базы (0 — не ограничена)
        /// </summary>
        public static int GetMaxLength<T>(Expression<Func<T, string>> property)
        {
            // The body must be a direct member access such as p => p.Name. Any other expression
            // fails this cast with an InvalidCastException.
            var propertyName = ((MemberExpression)property.Body).Member.Name;
            // For GetMaxLength<Product>(p => p.Name) the key is "Product.Name". Only a cache miss
            // opens a unit of work; under concurrent calls the factory can run more than once, and
            // only one result is kept.
            return maxLengths.GetOrAdd(typeof(T).Name + "." + propertyName, key => WithUnitOfWork(u =>
            {
                var workspace = ((IObjectContextAdapter)u.GetDbContext()).ObjectContext.MetadataWorkspace;
                var entityType = workspace.GetItems<EntityType>(DataSpace.CSpace).Single(e => e.Name == typeof(T).Name);
                // A property with no declared length gives 0. A name missing from the model throws
                // instead.
                return entityType.Properties[propertyName].MaxLength ?? 0;
            }));
        }

        #endregion

        #region ===== Товары =====

        /// <summary>
        /// Код базовой валюты страны программы
        /// </summary>
        public static string BaseCurrencyCode => IsKeyKirgiz ? "KGS" : "KZT";

        /// <summary>
        /// Все ли строки товаров пустые заготовки: без наименования, артикула, производителя, кода
        /// ТН ВЭД, стоимости, веса и количества
        /// </summary>
        public static bool IsEmptyProducts(IEnumerable<Product> products)
        {
            return products.All(p => string.IsNullOrWhiteSpace(p.Name) && string.IsNullOrWhiteSpace(p.Article) &&
                                     string.IsNullOrWhiteSpace(p.Manufacturer) && string.IsNullOrWhiteSpace(p.TnvedCode) &&
                                     !(p.InvoiceCost > 0) && !(p.Netto > 0) && !(p.Brutto > 0) && !(p.QtyTransp > 0));
        }

        /// <summary>
        /// Все ли строки экспресс-ДТ пустые: без идентификатора, отправителя и получателя
        /// </summary>
        public static bool IsEmptyProductsByFSIdentifireConsignorConsignee(IEnumerable<Product> products)
        {
            return products.All(p => string.IsNullOrWhiteSpace(p.FSIdentifier) && string.IsNullOrWhiteSpace(p.Consignor) &&
                                     string.IsNullOrWhiteSpace(p.Consignee));
        }

        #endregion
    }
}
