/*
 * Checks that a newly created user field setting gets a field name and that no user field already
 * returned by the context has that name. The name is compared against the stored list.
 */
using System.Linq;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.UserField;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.UserField
{
    [TestClass]
    public class UserFieldSettingTest : BaseDbTest
    {
        [TestMethod]
        public void UserFieldSetting_CreateUserField_Unique()
        {
            DALRETRO.Domain.Models.Settings.UserFieldSettings userFieldSetting = Context.CreateUserField();
            Assert.IsNotNull(userFieldSetting);
            Assert.IsNotNull(userFieldSetting.FieldName);
            Assert.IsFalse(Context.GetUserFields().Any(e => e.FieldName == userFieldSetting.FieldName));
        }
    }
}
