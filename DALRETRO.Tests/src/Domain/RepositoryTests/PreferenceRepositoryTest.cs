/*
 * Queries the Preference catalog. One test fetches the sole entry with code "ОО" and kind 1 and
 * compares its name to an exact text. The other asks for Duty preferences valid on today's date
 * and checks the kind of each entry returned.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

using DALRETRO.Domain.Models.Catalogs;
using System.Linq;
using static DALRETRO.AppServices.Context;
namespace DALRETRO.Tests.Domain.RepositoryTests
{
    [TestClass]
    public class PreferenceRepositoryTest : BaseDbTest
    {
        [TestMethod, TestCategory("RepositoryAccess")]
        public void PreferenceRepository_GetAll()
        {
            // SingleOrDefault throws on more than one match, so this code and kind pair must
            // identify a single entry.
            Preference oo = SessionManager.Catalogs.Preference.GetAll().SingleOrDefault(e => e.Code == "ОО" && e.Kind == 1);
            Assert.IsNotNull(oo);
            Assert.AreEqual<string>("ОО", oo.Code);
            Assert.IsNotNull(oo.Name);
            // The comparison is exact and case-sensitive, so any change in spacing or letters in
            // the stored name fails it.
            Assert.AreEqual<string>("ЛЬГОТЫ ПО УПЛАТЕ ТАМОЖЕННОЙ ПОШЛИНЫ НЕ ЗАПРАШИВАЮТСЯ", oo.Name);
        }

        [TestMethod, TestCategory("RepositoryAccess")]
        public void PreferenceRepository_GetByKind()
        {
            // Every returned item must carry a kind equal to Duty; an empty result passes
            // without any check.
            foreach (Preference in_el in SessionManager.Catalogs.Preference.GetByKind(DALRETRO.Domain.Enum.PreferenceKind.Duty, System.DateTime.Now.Date))
            {
                Assert.IsNotNull(in_el.Kind);
                // Kind is cast to PreferenceKind, so the stored numeric kind must equal Duty's
                // underlying value.
                Assert.AreEqual<DALRETRO.Domain.Enum.PreferenceKind>(DALRETRO.Domain.Enum.PreferenceKind.Duty, (DALRETRO.Domain.Enum.PreferenceKind)in_el.Kind);
            }
        }
    }
}
