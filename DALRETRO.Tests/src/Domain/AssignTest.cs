/*
 * Checks that Assign copies the state of one domain object into another for Product, Specification
 * and FormatDt. Each test fills a source object with non-default values through FillData and sets
 * its class-typed properties by hand, then calls Assign on a fresh instance. It then walks the
 * public instance properties by reflection and compares them, except for a per-test list of
 * skipped names. Collection properties are compared by element count instead of by Equals.
 */
using System;
using System.Reflection;

using DALRETRO.Domain;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;

using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Domain
{
    [TestClass]
    public class AssignTest : BaseDbTest
    {
        /// <summary>
        /// Puts a non-default value into each writable public instance property whose type is one
        /// of the handled primitives, their nullable forms, Guid or DateTime. Properties of any
        /// other type, such as strings' sibling classes, enums, long or float, keep whatever the
        /// constructor gave them, so callers must set reference-typed properties themselves.
        /// </summary>
        public void FillData(object obj)
        {
            var properties = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            var random = new Random();

            foreach (var property in properties)
            {
                // Read-only properties are skipped because SetValue would throw on a property with
                // no setter.
                if (!property.CanWrite) continue;

                // These two map properties are left untouched by name, so they keep their
                // constructor values.
                if (property.Name == nameof(Product.UserFieldsMap) || property.Name == nameof(FormatDt.ExpressionsMap))
                    continue;

                IFormatProvider iFormat = System.Globalization.CultureInfo.InvariantCulture;

                if (property.PropertyType == typeof(string))
                {
                    // A string of one to nine dashes, for example random.Next(1, 10) = 4 gives
                    // "----", so it always differs from null and the empty string.
                    property.SetValue(obj, new string('-', random.Next(1, 10)));
                }
                else if (property.PropertyType == typeof(double))
                {
                    property.SetValue(obj, random.NextDouble());
                }
                else if (property.PropertyType == typeof(int) || property.PropertyType == typeof(int?))
                {
                    // Next(int.MaxValue) yields 0 to int.MaxValue - 1, and the boxed int is
                    // accepted by int? properties too, so nullable ints also end up non-null.
                    property.SetValue(obj, random.Next(int.MaxValue));
                }
                else if (property.PropertyType == typeof(Guid) || property.PropertyType == typeof(Guid?))
                {
                    property.SetValue(obj, Guid.NewGuid());
                }
                else if (property.PropertyType == typeof(bool) || property.PropertyType == typeof(bool?))
                {
                    // Always true, so a target left at its default false would fail the comparison
                    // unless Assign copies the flag.
                    property.SetValue(obj, true);
                }
                else if (property.PropertyType == typeof(decimal) || property.PropertyType == typeof(decimal?))
                {
                    // NextDouble is in [0, 1), so the decimal is in that range as well.
                    property.SetValue(obj, new decimal(random.NextDouble()));
                }
                else if (property.PropertyType == typeof(byte) || property.PropertyType == typeof(byte?))
                {
                    // Next(0, byte.MaxValue) returns 0 to 254, which is formatted with the
                    // invariant culture and parsed back, for example 37 becomes "37" and then
                    // (byte)37.
                    property.SetValue(obj, byte.Parse(random.Next(0, byte.MaxValue).ToString(iFormat)));
                }
                else if (property.PropertyType == typeof(DateTime) || property.PropertyType == typeof(DateTime?))
                {
                    property.SetValue(obj, DateTime.Now);
                }
                else if (property.PropertyType == typeof(short) || property.PropertyType == typeof(short?))
                {
                    // Values from 1 to 1023 keep the cast to short within range.
                    property.SetValue(obj, (short)random.Next(1, 1024));
                }
            }
        }

        /// <summary>
        /// Продуктовый метод
        /// </summary>
        [TestMethod]
        public void Assign_ProductTest()
        {
            var orig = new Product();
            // assignMe stays at constructor defaults, so every value that matches after Assign has
            // come through Assign.
            var assignMe = new Product();

            FillData(orig);

            // FillData leaves class-typed properties alone, so each navigation property gets its
            // own new instance here to give Assign something to copy.
            orig.Supplier = new Supplier();
            orig.Country = new Country();
            orig.Currency = new Currency();
            orig.CodePack = new PackingView();
            orig.PackingView = new PackingView();
            orig.PalletePack = new PackingView();
            orig.Unit = new Unit();
            orig.TnvedUnit = new Unit();
            orig.PreferenceDuty = new Preference();
            orig.PreferenceSbor = new Preference();
            orig.PreferenceNds = new Preference();
            orig.PreferenceExcice = new Preference();
            orig.GtdRegime = new GtdRegime();
            orig.InvCurrency = new Currency();
            orig.IndivPack = new PackingView();
            orig.TnvedTree = new TnvedTree();
            orig.PhysicalQtyUnit1 = new Unit();
            orig.PhysicalQtyUnit2 = new Unit();
            orig.TransportMark = new TransportMark();
            orig.Doc1 = new DocumentCode();
            orig.Doc2 = new DocumentCode();
            orig.Doc3 = new DocumentCode();
            orig.G40Unit = new Unit();
            orig.G40Country = new Country();

            // Assign is called on the target with the filled object as its source.
            assignMe.Assign(orig);
            var properties = typeof(Product).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var property in properties)
            {
                // These properties are not compared, so Assign is not required to copy them; ID is
                // among them, so the copy keeps its own identity.
                if (property.Name == nameof(Product.DocumentId) ||
                    property.Name == nameof(EntityBase.ID) ||
                    property.Name == nameof(Product.UserFieldsObject) ||
                    property.Name == nameof(Product.IgnoreOnCalc) ||
                    property.Name == nameof(Product.TempPack)
                    ) continue;

                var origValue = property.GetValue(orig);
                var assignedValue = property.GetValue(assignMe);
                // Assert.AreEqual uses Equals, so for the catalog objects the check holds when the
                // assigned value equals the original under that type's Equals; the failure message
                // names the property.
                Assert.AreEqual(origValue, assignedValue, "Values are non equal in " + property);
            }
        }

        [TestMethod]
        public void Assign_SpecificTest()
        {
            var orig = new Specification();
            var assignMe = new Specification();
            FillData(orig);

            // DocHeader gets an empty Products collection rather than being left null.
            orig.DocHeader = new DocHeader()
            {
                Products = new System.Collections.ObjectModel.Collection<Product>()
            };
            // Each related catalog gets a fresh ID so that it is distinct from the defaults on
            // assignMe.
            orig.GtdRegime = new GtdRegime { ID = Guid.NewGuid() };
            orig.DestCountry = new Country { ID = Guid.NewGuid() };
            orig.ContractCountry = new Country { ID = Guid.NewGuid() };
            orig.SourceCountry = new Country { ID = Guid.NewGuid() };

            assignMe.Assign(orig);
            var properties = typeof(Specification).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var property in properties)
            {
                // ID, HeaderId and DocHeader are left out, so Assign does not have to move the
                // copy into the source's header.
                if (property.Name == nameof(EntityBase.ID)
                    || property.Name == nameof(Specification.HeaderId)
                    || property.Name == nameof(Specification.DocHeader))
                    continue;

                // Items is checked by count only, so Assign may fill assignMe's own collection
                // instead of sharing the source list.
                if (property.Name == nameof(Specification.Items))
                {
                    Assert.AreEqual(orig.Items.Count, assignMe.Items.Count, "Values are non equal in " + property);
                }
                else
                {
                    var origValue = property.GetValue(orig);
                    var assignedValue = property.GetValue(assignMe);
                    Assert.AreEqual(origValue, assignedValue, "Values are non equal in " + property);
                }
            }
        }

        [TestMethod]
        public void Assign_FormatDT()
        {
            var orig = new FormatDt();
            var assignMe = new FormatDt();
            FillData(orig);

            orig.DocHeader = new DocHeader()
            {
                Products = new System.Collections.ObjectModel.Collection<Product>()
            };

            orig.GtdRegime = new GtdRegime { ID = Guid.NewGuid() };
            orig.DestCountry = new Country { ID = Guid.NewGuid() };
            orig.ContractCountry = new Country { ID = Guid.NewGuid() };
            orig.SourceCountry = new Country { ID = Guid.NewGuid() };
            // FormatDt adds an invoice currency on top of the catalogs set for Specification.
            orig.InvCostCurrency = new Currency { ID = Guid.NewGuid() };

            assignMe.Assign(orig);
            var properties = typeof(FormatDt).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var property in properties)
            {
                if (property.Name == nameof(EntityBase.ID)
                    || property.Name == nameof(FormatDt.HeaderId)
                    || property.Name == nameof(FormatDt.DocHeader))
                    continue;

                // Items, GroupItems and ExpressionList are all collections, so each is compared by
                // element count.
                if (property.Name == nameof(FormatDt.Items))
                {
                    Assert.AreEqual(orig.Items.Count, assignMe.Items.Count, "Values are non equal in " + property);
                }
                else if (property.Name == nameof(FormatDt.GroupItems))
                {
                    Assert.AreEqual(orig.GroupItems.Count, assignMe.GroupItems.Count, "Values are non equal in " + property);
                }
                else if (property.Name == nameof(FormatDt.ExpressionList))
                {
                    Assert.AreEqual(orig.ExpressionList.Count, assignMe.ExpressionList.Count, "Values are non equal in " + property);
                }
                else
                {
                    var origValue = property.GetValue(orig);
                    var assignedValue = property.GetValue(assignMe);
                    Assert.AreEqual(origValue, assignedValue, "Values are non equal in " + property);
                }
            }
        }
    }
}
