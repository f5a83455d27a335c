/*
 * Loads one accounting report file from a local path through SbuhLoader, using the current user's
 * Vsklad settings, and saves it to the database with its registry fields overwritten. The finally
 * block deletes the saved product and document rows by document ID whether or not the save
 * succeeded. The test therefore needs that file on disk and a live session connection.
 */
using System;
using System.Xml.Linq;
using static DALRETRO.AppServices.Context;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.Tests.Vsklad
{
    [Microsoft.VisualStudio.TestTools.UnitTesting.TestClass]
    public class Temporary9815SbuhLoadTest : BaseDbTest
    {
        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void LoadProvidedSbuhThroughParser()
        {
            XDocument file = VskladContext.LoadXDocumentFromFile(@"C:\Users\test.user\Downloads\Отчёт бухгалтеру SBUH S60791A000042.sbuh");
            // Runs before LoadDTElCopy, and its return value is not used, so the loader receives
            // the file as TransformFSMultipleRatesToSingleRate left it.
            SbuhLoader.TransformFSMultipleRatesToSingleRate(file);

            DALRETRO.Domain.Settings.VskladSettings settings = SessionManager.UserSettingsManager.VskladSettings;
            Document document = SbuhLoader.LoadDTElCopy(
                file,
                settings.AddVinToName,
                settings.AddArticleToName,
                settings.AddFullDescriptionToNameAuto,
                settings.AddCommercialName,
                settings.NotAddModelToName,
                settings.SeparatorCommercialName,
                settings.RateNDS);
            // The registry fields are set after loading; the third part takes the first 12 hex
            // characters of a new GUID, so repeated runs save under different numbers.
            document.GtdRegistryNumber1 = "CODEX9815";
            document.GtdRegistryNumber2 = new DateTime(2099, 1, 1);
            document.GtdRegistryNumber3 = Guid.NewGuid().ToString("N").Substring(0, 12);

            try
            {
                VskladDataContext.SaveDocument(document, "CODEX9815");
                Microsoft.VisualStudio.TestTools.UnitTesting.Assert.IsNotNull(document);
            }
            finally
            {
                // A single command removes the product rows matched by DocumentID first and the
                // document row second, both keyed by document.ID.
                using (System.Data.SqlClient.SqlCommand command = SessionManager.Connection.CreateCommand())
                {
                    command.CommandText = @"DELETE Invoice.Products WHERE DocumentID = @id;
                                        DELETE Invoice.Documents WHERE ID = @id";
                    command.Parameters.AddWithValue("@id", document.ID);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
