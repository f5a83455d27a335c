/*
 * Builds ExDataTable instances in memory, tags columns with ParameterInfo and hands them to
 * ImportDocument. One test fills a specification; the other merges ENS TRU identifiers into a
 * collection. With StartRowImport 2, the first added row, the header, is never imported. A column
 * without ParameterInfo is ignored. UserFieldsHelper gets an empty field type by reflection,
 * unless it is already initialized.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BindingFlags = System.Reflection.BindingFlags;
using DALRETRO.AppServices.Import;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using DALRETRO.Infrastructure.Import;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Import
{
    /// <summary>
    /// Импорт таблицы в документ: строка с первой строки импорта — товар, колонка с параметром — его значение.
    /// </summary>
    [TestClass]
    public class ImportDocumentTests
    {
        public class EmptyUserFields { }

        [ClassInitialize]
        public static void ClassInitialize(TestContext context)
        {
            if (UserFieldsHelper.IsInitialized) { return; }
            typeof(UserFieldsHelper).GetField("userFieldsType", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(EmptyUserFields));
            typeof(UserFieldsHelper).GetField("fields", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(EmptyUserFields).GetFields(BindingFlags.Public | BindingFlags.Instance));
            typeof(UserFieldsHelper).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        }

        [TestMethod]
        public void SendToSpecification_AddsProductPerRowFromStartRow_AndKeepsOrClearsExisting()
        {
            var table = new ExDataTable(DateTime.Today) { StartRowImport = 2 };
            table.AddColumn().ParameterInfo = ParameterInfo.Create(ParameterType.Name);
            table.AddColumn().ParameterInfo = ParameterInfo.Create(ParameterType.TnvedCode);
            // This column has no parameter, so its values (шапка, без параметра) reach no product.
            table.AddColumn();
            AddRow(table, "Наименование", "Код", "шапка");
            AddRow(table, "БОЛТ", "7318150000", "без параметра");
            AddRow(table, "ГАЙКА", "", "");

            var document = new Specification { DocHeader = new DocHeader() };
            document.DocHeader.Specifications.Add(document);
            // An existing product shows whether the second argument of SendToSpecification keeps
            // or removes old rows.
            document.Items.Add().Name = "ПРЕЖНИЙ";

            using (var import = new ImportDocument(table))
            {
                import.SendToSpecification(document, false);
                // With false, the existing row stays first and the imported rows follow it. ГАЙКА,
                // with an empty code, still becomes a product.
                CollectionAssert.AreEqual(new[] { "ПРЕЖНИЙ", "БОЛТ", "ГАЙКА" }, document.Items.Select(p => p.Name).ToArray());
                Assert.AreEqual("7318150000", document.Items.ElementAt(1).TnvedCode);

                import.SendToSpecification(document, true);
                CollectionAssert.AreEqual(new[] { "БОЛТ", "ГАЙКА" }, document.Items.Select(p => p.Name).ToArray());
            }
        }

        [TestMethod]
        public void AddEnsTruIdentifiers_SavesRowsWithIdentifier_UpdatesKnownAndAddsNew()
        {
            var table = new ExDataTable(DateTime.Today) { StartRowImport = 2 };
            table.AddColumn().ParameterInfo = ParameterInfo.Create(ParameterType.EnsTruIdentifier);
            table.AddColumn().ParameterInfo = ParameterInfo.Create(ParameterType.EnsTruName);
            table.AddColumn();
            AddRow(table, "Идентификатор", "Наименование по ЕНС ТРУ", "шапка");
            AddRow(table, "100", "БОЛТ", "");
            AddRow(table, "", "БЕЗ ИДЕНТИФИКАТОРА", "");
            AddRow(table, "200", "ГАЙКА", "");

            // The catalog already holds identifier 100, so the import must update this entry
            // instead of adding a second one.
            var known = new EnsTruIdentifier { Identifier = "100", Name = "СТАРОЕ", Comment = "остается" };
            var identifiers = new ObservableCollection<EnsTruIdentifier> { known };
            var saved = new List<EnsTruIdentifier>();
            using (var import = new ImportDocument(table))
                Assert.AreEqual(2, import.AddEnsTruIdentifiers(identifiers, saved.Add));

            CollectionAssert.AreEqual(new[] { "100", "200" }, identifiers.Select(i => i.Identifier).ToArray());
            // The save callback receives both the updated entry and the new one, in the
            // collection's order.
            CollectionAssert.AreEqual(identifiers.ToArray(), saved.ToArray());
            Assert.AreEqual("БОЛТ", known.Name);
            // No column supplies Comment, so it keeps its old value while Name is overwritten.
            Assert.AreEqual("остается", known.Comment);
            Assert.AreEqual("ГАЙКА", identifiers[1].Name);
        }

        private static void AddRow(ExDataTable table, params string[] values)
        {
            var row = table.AddRow();
            for (int i = 0; i < values.Length; i++)
                ((CellDataType)row[i]).StrValue = values[i];
        }
    }
}
