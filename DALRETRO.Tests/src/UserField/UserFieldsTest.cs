/*
 * Round-trips a user field value through a saved document. A string-typed user field is created
 * and saved, and the helper's type setup runs against a configuration manager built on the test
 * session. A value is then set on a new product, which is saved inside a new document and
 * reloaded. The test checks that the same text is read back, and finally removes the field.
 */
using System.Linq;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.UserField;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.UserField
{
    [TestClass]
    public class UserFieldsTest : BaseDbTest
    {
        [TestMethod]
        public void UserFields_SaveUserField()
        {
            DALRETRO.Domain.Models.Settings.UserFieldSettings userFieldSetting = Context.CreateUserField();
            string fieldName = userFieldSetting.FieldName;
            userFieldSetting.FieldType = UserColumnType.String;
            Context.SaveUserField(userFieldSetting);


            // The configuration manager and the helper's type setup are created only after the
            // field has been saved, and before any value is set through the helper.
            ConfigurationManager configurationManager = new ConfigurationManager(this.Session);
            Assert.IsNotNull(configurationManager);

            UserFieldsHelper.InitType(configurationManager);

            DALRETRO.Domain.Models.Documents.FormatDt formatDt = Context.CreateFormatDt("Test_save_UF");
            DALRETRO.Domain.Models.Documents.Product product = new DALRETRO.Domain.Models.Documents.Product();
            UserFieldsHelper.SetData(product.UserFieldsObject, fieldName,
                "И соответствий прочих нет,Тебе плевать на этот свет,Ведь от него так много бед.");

            formatDt.Items.Add(product);
            Context.SaveFormatDt(formatDt);
            // The saved document is unlocked before it is loaded again.
            Context.UnlockDocument(formatDt.DocHeader);


            DALRETRO.Domain.Models.Documents.FormatDt loadedFormatDt = Context.LoadFormatDt(formatDt.ID);
            Assert.IsNotNull(loadedFormatDt);

            // This second load call takes the document object returned above. The item count and
            // value checks run only after it.
            Context.LoadFormatDt(loadedFormatDt);

            Assert.AreEqual(1, loadedFormatDt.Items.Count);

            object value = UserFieldsHelper.GetData(loadedFormatDt.Items[0].UserFieldsObject, fieldName, false);
            Assert.IsNotNull(value);

            string strValue = (string) value;
            Assert.IsNotNull(strValue);

            Assert.AreEqual("И соответствий прочих нет,Тебе плевать на этот свет,Ведь от него так много бед.",
                strValue);

            // Cleanup is reached only when every assertion above passes; a failing assertion
            // leaves the field in place.
            Context.RemoveUserField(userFieldSetting);
        }
    }
}
