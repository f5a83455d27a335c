/*
 * Exercises grid layout storage in two ways. One test round-trips a string through
 * GridLayoutManager under a numeric key. The other uses a unit of work to delete every stored
 * GridLayout and then saves a new one to check that it received an ID.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

using DALRETRO.Domain.Models.Settings;
using System.Linq;
using static DALRETRO.AppServices.Context;
using System;

namespace DALRETRO.Tests.Domain.RepositoryTests
{
    [TestClass]
    public class GridLayoutRepositoryTest : BaseDbTest
    {
        [TestMethod, TestCategory("RepositoryAccess")]
        public void GridLayoutRepository_ReadWriteTest()
        {
            // SetData must run before GetData, and key 20000 is reused on every run, so the read
            // returns whatever was written last under it.
            GridLayoutManager.SetData(20000, "Test");
            string result = GridLayoutManager.GetData(20000);
            Assert.AreEqual("Test", result);
        }

        [TestMethod, TestCategory("RepositoryAccess")]
        public void GridLayoutRepository_GenerateID()
        {
            using (var uow = Session.UnitOfWork())
            {
                // ToList snapshots the rows before each one is deleted and saved, so the loop does
                // not iterate the query it is changing.
                foreach (var itm in uow.GenericRepository<GridLayout>().GetAll().ToList())
                {
                    itm.Delete();
                    uow.GenericRepository<GridLayout>().SaveObject(itm);
                }

                GridLayout gl = new GridLayout() { User = CurrentUser, SсhemeID = 1000, XMLData = "test" };
                uow.GenericRepository<GridLayout>().SaveObject(gl);
                // A non-empty Guid after SaveObject shows that saving assigned the ID.
                Assert.AreNotEqual(Guid.Empty, gl.ID);
            }
        }
    }
}
