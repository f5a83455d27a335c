/*
 * Regression tests for the default values of three SpecialProcedures flags and one quantity flag.
 * One test checks that Reset restores the defaults in memory. The others write a crafted XML
 * document into the current user's Section 5 UserSettings row and then check one of two things. In
 * the first case, Load either falls back to the defaults for missing nodes or keeps stored "0"
 * values. In the second, an inline SQL migration replaces or inserts each of the three nodes as
 * "1". Every test that writes to the database first takes a backup of that row and restores it in
 * a finally block, so the user's stored settings come back even when an assertion fails. Each
 * helper opens and disposes its own unit of work.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Linq;
using static DALRETRO.AppServices.Context;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Domain.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Domain
{
    [TestClass]
    public class SpecialProceduresDefaultsRegressionTests : BaseDbTest
    {
        /// <summary>
        /// Проверяем, что reset для трех спорных параметров устанавливает новые дефолты.
        /// </summary>
        [TestMethod]
        public void SpecialProcedures_Reset_Sets_Graph31_11_40_44_Defaults_ToTrue()
        {
            // Works on the session's settings object, not on stored XML. Each flag is first set to
            // the opposite of its expected default, so a Reset that did nothing would fail every
            // assert.
            var settings = SessionManager.UserSettingsManager.SpecialProcedures;
            settings.FSIMP60WithoutG31_11 = false;
            settings.FSReceiptProcedureEXP77EXP78WithoutG31_11 = false;
            settings.FSReceiptProcedureEXP77EXP78QtyWithoutG31_11 = true;
            settings.FSExpenseExportPTProductsAsDocsG44 = false;

            settings.Reset();

            Assert.IsTrue(settings.FSIMP60WithoutG31_11, "FSIMP60WithoutG31_11 должен быть true по умолчанию.");
            Assert.IsTrue(settings.FSReceiptProcedureEXP77EXP78WithoutG31_11, "FSReceiptProcedureEXP77EXP78WithoutG31_11 должен быть true по умолчанию.");
            Assert.IsFalse(settings.FSReceiptProcedureEXP77EXP78QtyWithoutG31_11, "FSReceiptProcedureEXP77EXP78QtyWithoutG31_11 должен быть false по умолчанию.");
            Assert.IsTrue(settings.FSExpenseExportPTProductsAsDocsG44, "FSExpenseExportPTProductsAsDocsG44 должен быть true по умолчанию.");
        }

        /// <summary>
        /// Проверяем, что Load использует новые дефолты, когда в XML нет узлов этих трех параметров.
        /// </summary>
        [TestMethod]
        public void SpecialProcedures_Load_Uses_New_Defaults_When_Three_Properties_Are_Absent_In_Stored_Xml()
        {
            // The backup must come before the XML is replaced, because the finally block relies on
            // it.
            var backup = BackupSpecialProceduresSettings();
            try
            {
                // Only the root with its SerializerVersion and TypeName attributes and no flag
                // elements, so Load has nothing stored for the three flags.
                var xmlContent = new XDocument(
                    new XElement("Root",
                        new XAttribute("SerializerVersion", 1),
                        new XAttribute("TypeName", typeof(SpecialProcedures).FullName)
                    )).ToString();

                ReplaceSpecialProceduresXml(xmlContent);

                // A fresh instance built from Session, so Load reads the row just written rather
                // than state already held in memory.
                var settings = new SpecialProcedures(Session);
                settings.Load(false);

                AssertDefaultsAreTrue(settings);
            }
            finally
            {
                RestoreSpecialProceduresSettings(backup);
            }
        }

        /// <summary>
        /// Проверяем, что при наличии сохраненных значений Load не перезаписывает их дефолтами.
        /// </summary>
        [TestMethod]
        public void SpecialProcedures_Load_Does_Not_Override_Stored_Values_When_Three_Properties_Already_Exist_In_Xml()
        {
            var backup = BackupSpecialProceduresSettings();
            try
            {
                // Stores the three flags as "0" and leaves the quantity flag out. Load must keep
                // these stored values instead of the defaults.
                var xmlContent = new XDocument(
                    new XElement("Root",
                        new XAttribute("SerializerVersion", 1),
                        new XAttribute("TypeName", typeof(SpecialProcedures).FullName),
                        new XElement("FSIMP60WithoutG31_11", "0"),
                        new XElement("FSReceiptProcedureEXP77EXP78WithoutG31_11", "0"),
                        new XElement("FSExpenseExportPTProductsAsDocsG44", "0")
                    )).ToString();

                ReplaceSpecialProceduresXml(xmlContent);

                var settings = new SpecialProcedures(Session);
                settings.Load(false);

                Assert.IsFalse(settings.FSIMP60WithoutG31_11, "Если в XML уже сохранено старое значение, смена дефолта в коде его не изменит.");
                Assert.IsFalse(settings.FSReceiptProcedureEXP77EXP78WithoutG31_11, "Если в XML уже сохранено старое значение, смена дефолта в коде его не изменит.");
                Assert.IsFalse(settings.FSExpenseExportPTProductsAsDocsG44, "Если в XML уже сохранено старое значение, смена дефолта в коде его не изменит.");
            }
            finally
            {
                RestoreSpecialProceduresSettings(backup);
            }
        }

        /// <summary>
        /// Проверяем, что после закрепления старых глобальных значений во всех трех узлах Graph31_11/Graph40/Graph44 происходит переход на новые дефолты.
        /// </summary>
        [TestMethod]
        public void SpecialProcedures_Load_Uses_True_After_Migration_Replaces_Three_Stored_Xml_Nodes()
        {
            var backup = BackupSpecialProceduresSettings();
            try
            {
                var xmlContent = new XDocument(
                    new XElement("Root",
                        new XAttribute("SerializerVersion", 1),
                        new XAttribute("TypeName", typeof(SpecialProcedures).FullName),
                        new XElement("FSIMP60WithoutG31_11", "0"),
                        new XElement("FSReceiptProcedureEXP77EXP78WithoutG31_11", "0"),
                        new XElement("FSExpenseExportPTProductsAsDocsG44", "0")
                    )).ToString();

                ReplaceSpecialProceduresXml(xmlContent);

                // Runs straight on the connection, outside any unit of work. The stored XML is
                // then read back to check the rewritten nodes before loading.
                ApplyPersistTrueMigrationForCurrentUser();

                var migratedXml = LoadStoredSpecialProceduresXml();
                AssertStoredValueIsOne(migratedXml, "FSIMP60WithoutG31_11");
                AssertStoredValueIsOne(migratedXml, "FSReceiptProcedureEXP77EXP78WithoutG31_11");
                AssertStoredValueIsOne(migratedXml, "FSExpenseExportPTProductsAsDocsG44");

                var settings = new SpecialProcedures(Session);
                settings.Load(false);
                AssertDefaultsAreTrue(settings);
            }
            finally
            {
                RestoreSpecialProceduresSettings(backup);
            }
        }

        /// <summary>
        /// Проверяем, что после закрепления значений также вставляются отсутствующие узлы Graph31_11/Graph40/Graph44.
        /// </summary>
        [TestMethod]
        public void SpecialProcedures_Load_Uses_True_After_Migration_Inserts_Three_Missing_Xml_Nodes()
        {
            var backup = BackupSpecialProceduresSettings();
            try
            {
                // No flag elements at all, so only the insert statements of the migration can put
                // the three nodes in place.
                var xmlContent = new XDocument(
                    new XElement("Root",
                        new XAttribute("SerializerVersion", 1),
                        new XAttribute("TypeName", typeof(SpecialProcedures).FullName)
                    )).ToString();

                ReplaceSpecialProceduresXml(xmlContent);

                ApplyPersistTrueMigrationForCurrentUser();

                var migratedXml = LoadStoredSpecialProceduresXml();
                AssertStoredValueIsOne(migratedXml, "FSIMP60WithoutG31_11");
                AssertStoredValueIsOne(migratedXml, "FSReceiptProcedureEXP77EXP78WithoutG31_11");
                AssertStoredValueIsOne(migratedXml, "FSExpenseExportPTProductsAsDocsG44");

                var settings = new SpecialProcedures(Session);
                settings.Load(false);
                AssertDefaultsAreTrue(settings);
            }
            finally
            {
                RestoreSpecialProceduresSettings(backup);
            }
        }

        /// <summary>
        /// Shared by all three Load tests. The quantity flag is expected false in each, since the
        /// migration never touches it and no test stores it.
        /// </summary>
        private static void AssertDefaultsAreTrue(SpecialProcedures settings)
        {
            Assert.IsTrue(settings.FSIMP60WithoutG31_11, "Если узел отсутствует в XML, должно остаться новое значение по умолчанию.");
            Assert.IsTrue(settings.FSReceiptProcedureEXP77EXP78WithoutG31_11, "Если узел отсутствует в XML, должно остаться новое значение по умолчанию.");
            Assert.IsFalse(settings.FSReceiptProcedureEXP77EXP78QtyWithoutG31_11, "Новая настройка количества должна быть false по умолчанию.");
            Assert.IsTrue(settings.FSExpenseExportPTProductsAsDocsG44, "Если узел отсутствует в XML, должно остаться новое значение по умолчанию.");
        }

        /// <summary>
        /// Six UPDATE statements, two for each flag, limited to the current user, Section 5 and
        /// non-null XmlContent. The first of each pair replaces the text of an existing node with
        /// "1". The second inserts the node as the last child of Root when Root's TypeName equals
        /// the literal class name and the node is absent. A row whose TypeName differs from that
        /// literal gets no inserted nodes. Because each insert also requires the node to be
        /// missing, running the batch a second time only rewrites existing values.
        /// </summary>
        private void ApplyPersistTrueMigrationForCurrentUser()
        {
            const string migrationSql = @"
UPDATE us
SET XmlContent.modify('replace value of (/Root/FSIMP60WithoutG31_11/text())[1] with ""1""')
FROM [Settings].[UserSettings] us
WHERE us.[UserID] = @UserID
  AND us.[Section] = 5
  AND us.XmlContent IS NOT NULL
  AND us.XmlContent.exist('/Root[@TypeName=""DALRETRO.Domain.Settings.SpecialProcedures""]/FSIMP60WithoutG31_11') = 1
;

UPDATE us
SET XmlContent.modify('insert <FSIMP60WithoutG31_11>1</FSIMP60WithoutG31_11> as last into (/Root)[1]')
FROM [Settings].[UserSettings] us
WHERE us.[UserID] = @UserID
  AND us.[Section] = 5
  AND us.XmlContent IS NOT NULL
  AND us.XmlContent.exist('/Root[@TypeName=""DALRETRO.Domain.Settings.SpecialProcedures""]') = 1
  AND us.XmlContent.exist('/Root[@TypeName=""DALRETRO.Domain.Settings.SpecialProcedures""]/FSIMP60WithoutG31_11') = 0;

UPDATE us
SET XmlContent.modify('replace value of (/Root/FSReceiptProcedureEXP77EXP78WithoutG31_11/text())[1] with ""1""')
FROM [Settings].[UserSettings] us
WHERE us.[UserID] = @UserID
  AND us.[Section] = 5
  AND us.XmlContent IS NOT NULL
  AND us.XmlContent.exist('/Root[@TypeName=""DALRETRO.Domain.Settings.SpecialProcedures""]/FSReceiptProcedureEXP77EXP78WithoutG31_11') = 1
;

UPDATE us
SET XmlContent.modify('insert <FSReceiptProcedureEXP77EXP78WithoutG31_11>1</FSReceiptProcedureEXP77EXP78WithoutG31_11> as last into (/Root)[1]')
FROM [Settings].[UserSettings] us
WHERE us.[UserID] = @UserID
  AND us.[Section] = 5
  AND us.XmlContent IS NOT NULL
  AND us.XmlContent.exist('/Root[@TypeName=""DALRETRO.Domain.Settings.SpecialProcedures""]') = 1
  AND us.XmlContent.exist('/Root[@TypeName=""DALRETRO.Domain.Settings.SpecialProcedures""]/FSReceiptProcedureEXP77EXP78WithoutG31_11') = 0;

UPDATE us
SET XmlContent.modify('replace value of (/Root/FSExpenseExportPTProductsAsDocsG44/text())[1] with ""1""')
FROM [Settings].[UserSettings] us
WHERE us.[UserID] = @UserID
  AND us.[Section] = 5
  AND us.XmlContent IS NOT NULL
  AND us.XmlContent.exist('/Root[@TypeName=""DALRETRO.Domain.Settings.SpecialProcedures""]/FSExpenseExportPTProductsAsDocsG44') = 1
;

UPDATE us
SET XmlContent.modify('insert <FSExpenseExportPTProductsAsDocsG44>1</FSExpenseExportPTProductsAsDocsG44> as last into (/Root)[1]')
FROM [Settings].[UserSettings] us
WHERE us.[UserID] = @UserID
  AND us.[Section] = 5
  AND us.XmlContent IS NOT NULL
  AND us.XmlContent.exist('/Root[@TypeName=""DALRETRO.Domain.Settings.SpecialProcedures""]') = 1
  AND us.XmlContent.exist('/Root[@TypeName=""DALRETRO.Domain.Settings.SpecialProcedures""]/FSExpenseExportPTProductsAsDocsG44') = 0;";

            // One command runs the whole batch, and the single @UserID parameter is shared by all
            // six statements.
            using (var command = Session.Connection.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = migrationSql;
                command.Parameters.AddWithValue("@UserID", Session.UserManager.CurrentUser.ID);
                // The returned row count is ignored. Success is judged only by reading the stored
                // XML back afterwards.
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns null when the user has no Section 5 row or its content is empty.
        /// AssertStoredValueIsOne then fails on its null check.
        /// </summary>
        private XDocument LoadStoredSpecialProceduresXml()
        {
            using (var uow = Session.UnitOfWork())
            {
                var userId = Session.UserManager.CurrentUser.ID;
                // Picks the first row for this user and Section 5. The same section number is
                // written literally in the SQL batch and in every helper, so all of them must stay
                // in step.
                var entity = uow.GenericRepository<UserSettings>()
                    .GetAll()
                    .FirstOrDefault(x => x.UserID == userId && x.Section == 5);

                if (entity == null || string.IsNullOrEmpty(entity.XmlContent))
                    return null;

                return XDocument.Parse(entity.XmlContent);
            }
        }

        /// <summary>
        /// Captures whether the row existed, along with its ID and raw XML, so the restore can
        /// bring back the exact prior state or remove a row the test created.
        /// </summary>
        private UserSettingsBackup BackupSpecialProceduresSettings()
        {
            using (var uow = Session.UnitOfWork())
            {
                var userId = Session.UserManager.CurrentUser.ID;
                var entity = uow.GenericRepository<UserSettings>()
                    .GetAll()
                    .FirstOrDefault(x => x.UserID == userId && x.Section == 5);

                if (entity == null)
                    return new UserSettingsBackup();

                return new UserSettingsBackup
                {
                    Exists = true,
                    Id = entity.ID,
                    XmlContent = entity.XmlContent
                };
            }
        }

        /// <summary>
        /// Updates or inserts the current user's Section 5 row with the given XML and commits it at
        /// once through SaveChanges.
        /// </summary>
        private void ReplaceSpecialProceduresXml(string xmlContent)
        {
            using (var uow = Session.UnitOfWork())
            {
                var userId = Session.UserManager.CurrentUser.ID;
                var repository = uow.GenericRepository<UserSettings>();
                var entity = repository.GetAll()
                    .FirstOrDefault(x => x.UserID == userId && x.Section == 5);

                if (entity == null)
                {
                    entity = new UserSettings
                    {
                        UserID = userId,
                        Section = 5
                    };
                }
                else
                {
                    // A row loaded from the repository is flagged Modified before saving. A newly
                    // built one keeps its initial state.
                    entity.State = DALRETRO.Domain.Models.PersistentState.Modified;
                }

                entity.XmlContent = xmlContent;
                repository.SaveObject(entity);
                uow.SaveChanges();
            }
        }

        /// <summary>
        /// If no row existed before the test, any row the test created is deleted and the method
        /// returns. Otherwise the original XML is written back, recreating the row if it has gone
        /// missing.
        /// </summary>
        private void RestoreSpecialProceduresSettings(UserSettingsBackup backup)
        {
            using (var uow = Session.UnitOfWork())
            {
                var userId = Session.UserManager.CurrentUser.ID;
                var repository = uow.GenericRepository<UserSettings>();
                var entity = repository.GetAll()
                    .FirstOrDefault(x => x.UserID == userId && x.Section == 5);

                if (!backup.Exists)
                {
                    if (entity != null)
                    {
                        entity.State = DALRETRO.Domain.Models.PersistentState.Deleted;
                        repository.SaveObject(entity);
                        uow.SaveChanges();
                    }

                    return;
                }

                if (entity == null)
                {
                    // Recreating with backup.Id keeps the original key for the restored row.
                    entity = new UserSettings
                    {
                        ID = backup.Id,
                        UserID = userId,
                        Section = 5
                    };
                }
                else
                {
                    entity.State = DALRETRO.Domain.Models.PersistentState.Modified;
                }

                entity.XmlContent = backup.XmlContent;
                repository.SaveObject(entity);
                uow.SaveChanges();
            }
        }

        /// <summary>
        /// With the default constructor, Exists is false, Id is Guid.Empty and XmlContent is null,
        /// which is the state used when no row exists.
        /// </summary>
        private sealed class UserSettingsBackup
        {
            public bool Exists { get; set; }
            public Guid Id { get; set; }
            public string XmlContent { get; set; }
        }

        /// <summary>
        /// The null-conditional chain turns a missing root or element into null. AreEqual then
        /// fails with a message naming the node, instead of the test stopping on a
        /// NullReferenceException.
        /// </summary>
        static void AssertStoredValueIsOne(XDocument doc, string elementName)
        {
            Assert.IsNotNull(doc, "Ожидался сохраненный XML настроек.");
            Assert.AreEqual("1", doc.Root?.Element(elementName)?.Value, "Узел " + elementName + " должен быть явно сохранен как 1.");
        }
    }
}
