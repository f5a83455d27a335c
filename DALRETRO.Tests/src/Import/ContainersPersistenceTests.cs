/*
 * Round-trips product containers through the database and checks the older import-schema path for
 * container columns. The first test saves a FormatDt whose two products have two containers and
 * none, loads it back and compares each container field, and deletes the document in finally once
 * its ID is known. The second test saves a three-column schema, applies it back to the same table,
 * and then validates cells and builds containers from them with ContainerImportBuilder. Both tests
 * remove what they stored, so repeated runs leave no leftovers behind.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DALRETRO.AppServices.Import;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Infrastructure.Import;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using ColumnParameterType = DALRETRO.Domain.Enum.ParameterType;

namespace DALRETRO.Tests.Import
{
    [TestClass]
    public class ContainersPersistenceTests : BaseDbTest
    {
        [TestMethod]
        public void FormatDt_Containers_RoundTripThroughDatabase()
        {
            var formatDt = new FormatDt { DocHeader = new DocHeader { Name = "test containers", User = DALRETRO.AppServices.Context.CurrentUser, EventDate = DateTime.Now } };
            // The item collection is built from the same header before any product is added,
            // because every Add below goes through it.
            formatDt.Items = new ProductItems(formatDt.DocHeader, true);

            var product = new Product();
            // The first container fills every optional field and the second sets only its number,
            // so the load can show that set values survive and defaults stay default.
            product.SetContainers(new[]
            {
                new ProductContainer { Number = "CSQU3054383", TypeCode = "G1", SizeCodes = "K6", IsPart = true },
                new ProductContainer { Number = "TGHU1234567" },
            });
            formatDt.Items.Add(product);
            // A second product with no containers checks that loading gives it an empty list and
            // does not attach another product's containers.
            formatDt.Items.Add(new Product());

            Guid docId = Guid.Empty;
            try
            {
                DALRETRO.AppServices.Context.SaveFormatDt(formatDt);
                // docId stays Guid.Empty until Save returns, so cleanup in finally runs only for a
                // document that was actually stored.
                docId = formatDt.DocHeader.ID;

                var loaded = DALRETRO.AppServices.Context.LoadFormatDt(formatDt.ID);
                Assert.IsNotNull(loaded);
                Assert.AreEqual(2, loaded.Items.Count);
                // The test does not rely on the order in which items are loaded, so it finds the
                // product that has containers by count.
                var withContainers = loaded.Items[0].Containers.Count > 0 ? loaded.Items[0] : loaded.Items[1];
                var withoutContainers = withContainers == loaded.Items[0] ? loaded.Items[1] : loaded.Items[0];

                // ContainerNumbers is expected to join the numbers in list order with ", ", which
                // also shows the order of the containers survives the round trip.
                Assert.AreEqual("CSQU3054383, TGHU1234567", withContainers.ContainerNumbers);
                var part = withContainers.Containers[0];
                Assert.AreEqual("G1", part.TypeCode);
                Assert.AreEqual("K6", part.SizeCodes);
                Assert.IsTrue(part.IsPart);
                // IsPart was never set on the second container, so it must come back false.
                Assert.IsFalse(withContainers.Containers[1].IsPart);

                Assert.AreEqual(0, withoutContainers.Containers.Count);
            }
            finally
            {
                if (docId != Guid.Empty)
                {
                    // The document is unlocked before it is deleted.
                    DALRETRO.AppServices.Context.UnlockDocument(formatDt.DocHeader);
                    DALRETRO.AppServices.Context.DeleteDocumentFromDb(docId, "FormatDT");
                }
            }
        }

        [TestMethod]
        public void OldSchema_ContainerColumns_ImportAsBefore()
        {
            // All three columns and the single row share this table, so applying the schema
            // changes these same column objects.
            var table = new ExDataTable(DateTime.Today);
            ExDataColumn column1 = table.AddColumn();
            ExDataColumn column2 = table.AddColumn();
            ExDataColumn column3 = table.AddColumn();
            column1.ParameterInfo = ParameterInfo.Create(ColumnParameterType.ContainerNumber);
            column2.ParameterInfo = ParameterInfo.Create(ColumnParameterType.ContainerType);
            column3.ParameterInfo = ParameterInfo.Create(ColumnParameterType.ContainerFullIndicator);
            DataRow row = table.AddRow();

            // A Guid suffix keeps the schema name unique, so a schema left over from an earlier
            // failed run cannot clash with this one.
            var schema = new SchemaName { Name = "TestOldContainerSchema-" + Guid.NewGuid() };
            ImportSchema.SaveSchema(schema, table);
            try
            {
                Assert.IsNotNull(new ImportSchema().ApplySchema(schema.Name, table));
                Assert.AreEqual(ColumnParameterType.ContainerNumber, column1.ParameterInfo.ParameterType);
                // The test expects the stored container type column to get no parameter, while the
                // other two columns are restored.
                Assert.IsNull(column2.ParameterInfo, "Вид упаковки из старой схемы не назначается столбцу");
                Assert.AreEqual(ColumnParameterType.ContainerFullIndicator, column3.ParameterInfo.ParameterType);

                var cells = new List<CellDataType>
                {
                    new CellDataType(column1, row, "CSQU3054383, TGHU1234567"),
                    new CellDataType(column3, row, "1"),
                };
                // Each cell is validated before the build, and the assert after Build expects
                // every cell to stay Ok.
                cells.ForEach(cell => cell.Validate());

                List<ProductContainer> containers = ContainerImportBuilder.Build(cells);
                Assert.IsTrue(cells.All(cell => cell.ErrortType == ErrortType.Ok));
                // The one number cell holds two comma-separated numbers, so Build makes two
                // containers from it.
                Assert.AreEqual(2, containers.Count);
                // The single full-indicator cell value "1" is expected to give every built
                // container IsPart true and FullIndicatorCode "2".
                Assert.IsTrue(containers.All(c => c.IsPart && c.FullIndicatorCode == "2"),
                    "1 в «Часть контейнера» - часть контейнера, как раньше");
            }
            finally
            {
                ImportSchema.DeleteSchema(schema);
            }
        }
    }
}
