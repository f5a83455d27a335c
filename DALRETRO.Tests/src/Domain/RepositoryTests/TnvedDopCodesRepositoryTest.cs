/*
 * Tests the additional codes attached to TNVED tree nodes. The first test looks up the codes for
 * one node as of today. Another loads the whole TnvedDopCodes table directly through Dapper and
 * checks each row's parent link. A third checks the status ValidateDopCode returns for a null
 * code, an expired code, a code that has not started yet and an active one. The DateDiap struct at
 * the end holds a start and end date with an ID and replaces either missing date with
 * DateTime.MaxValue.
 */
using static DALRETRO.AppServices.Context;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Tests;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;

namespace DALRETRO.Tests.Domain.RepositoryTests
{
    [TestClass]
    public class TnvedDopCodesRepositoryTest : BaseDbTest
    {
        [TestMethod]
        [TestCategory("RepositoryAccess")]
        public void TnvedDopCodesRepository_GetDopCodes()
        {
            // Depends on the node with this fixed ten-digit code existing in the catalog database.
            var tnvedNode = SessionManager.Catalogs.TnvedTree.GetByCode("0302190000");
            Assert.IsNotNull(tnvedNode);
            var dopCodes = tnvedNode.GetDopCodes(DateTime.Today);
            // An empty result passes trivially, because the checks run only inside the loop.
            foreach (var dopCode in dopCodes)
            {
                Assert.IsNotNull(dopCode);
                Assert.IsFalse(string.IsNullOrEmpty(dopCode.Code));
                Assert.IsFalse(string.IsNullOrEmpty(dopCode.Name));                
            }
        }

        /// <summary>
        /// Проверяет корректность перевязки
        /// </summary>
        private static void CheckTreeNode(TnvedDopCode node, List<TnvedDopCode> list)
        {
            // Every row in the table must have a non-empty ParentCode, so one row without it fails
            // the whole validation.
            Assert.IsFalse(string.IsNullOrEmpty(node.ParentCode));
            var eventDate = DateTime.Today;
            // Keeps rows with the same ParentCode that are active today, meaning StartDate is on
            // or before today and StopDate is null or on or after today. SingleOrDefault then
            // picks the one whose Key equals node.Parent. It throws if two active rows share that
            // key, and it yields null (nothing checked) if none match.
            var parent = list.Where(dopCode => dopCode.ParentCode == node.ParentCode && dopCode.StartDate <= eventDate && (dopCode.StopDate >= eventDate || dopCode.StopDate == null)).OrderBy(e => e.Code).SingleOrDefault(dopCode => dopCode.Key == node.Parent);                                                                                                                                                                                           
            if (parent != null)
            {
                // The message carries the node's ID so a failing row can be found in the table.
                Assert.AreEqual(node.ParentCode, parent.ParentCode, string.Format("Invalid item with id {0}", node.ID));                    
            }
        }           

        [TestMethod]
        [TestCategory("RepositoryAccess")]
        public void TnvedDopCodesRepository_ValidateTree()
        {                        
            // Reads raw rows with a plain query instead of the repository, so rows outside any
            // date range are checked too. Each row is compared against the full list, so the cost
            // grows with the square of the table size.
            var list = SessionManager.Connection.Query<TnvedDopCode>("select * from Catalogs.TnvedDopCodes").ToList();            
            foreach (var node in list)
            {
                CheckTreeNode(node, list);
            }
        }

        [TestMethod]
        [TestCategory("RepositoryAccess")]
        public void TnvedDopCodesRepository_FindAllByTnvedCode()
        {
            const string tnvedCode = "0302190000";

            var tnvedNode = SessionManager.Catalogs.TnvedTree.GetByCode(tnvedCode);
            Assert.IsNotNull(tnvedNode);
            var list = tnvedNode.GetDopCodes(DateTime.Today);
            Assert.IsNotNull(list);
            foreach (var item in list)
            {
                // Every code returned for a node must name that node's code as its ParentCode.
                Assert.AreEqual(tnvedCode, item.ParentCode);
            }
        }


        /// <summary>
        /// Проверка корректности валидации доп.кода
        /// </summary>
        [TestMethod]
        [TestCategory("RepositoryAccess")]
        public void TnvedDopCodesRepository_CheckValidateCode()
        {
            TnvedDopCode item = null;
            var parentCode = "0123456789";

            // Uses the overload without a date. A null code must give NotMatchCatalogs.
            if (SessionManager.Catalogs.TnvedTree.ValidateDopCode(parentCode, item) != DALRETRO.Domain.Enum.DopCodeStatus.NotMatchCatalogs)
            {
                Assert.Fail("Статус должен быть NotMatchCatalogs");              
            }

            // Stopped on 16 Jan and checked on 17 Jan, one day after the stop date, so CodeNotWork
            // is expected.
            item= new TnvedDopCode();
            item.Code = "01234";
            item.StopDate = new DateTime(2014, 01, 16);
            if (SessionManager.Catalogs.TnvedTree.ValidateDopCode(parentCode, item, new DateTime(2014, 01, 17)) != DALRETRO.Domain.Enum.DopCodeStatus.CodeNotWork)
            {
                Assert.Fail("Статус должен быть CodeNotWork");
            }

            // StopDate is still 16 Jan from the previous step. The code now starts on 15 Jan and
            // is checked on 14 Jan, the day before its start, so CodeNotWork is expected.
            item.StartDate = new DateTime(2014, 01, 15);
            if (SessionManager.Catalogs.TnvedTree.ValidateDopCode(parentCode, item, new DateTime(2014, 01, 14)) != DALRETRO.Domain.Enum.DopCodeStatus.CodeNotWork)
            {
                Assert.Fail("Статус должен быть CodeNotWork");
            }

            // Open-ended from 15 Jan and checked on 15 Jan itself, so the start date counts as
            // inclusive and Valid is expected.
            item.StartDate = new DateTime(2014, 01, 15);
            item.StopDate = null;
            if (SessionManager.Catalogs.TnvedTree.ValidateDopCode(parentCode, item, new DateTime(2014, 01, 15)) != DALRETRO.Domain.Enum.DopCodeStatus.Valid)
            {
                Assert.Fail("Статус должен быть Valid");
            }
        }        
    }


    /// <summary>
    /// Value pair of dates plus an ID. The parameterless this() call lets the constructor assign
    /// the auto-properties.
    /// </summary>
    public struct DateDiap
    {
        public DateTime DateStart { get; private set; }
        public DateTime DateEnd { get; private set; }
        public Guid ID { get; private set; }
        
        public DateDiap(DateTime? dt1, DateTime? dt2, Guid tnvedID)
            : this()
        {
            DateTime d1, d2;
            // A null start is also mapped to MaxValue, not MinValue. For example, DateDiap(null,
            // null, id) gives DateStart = DateEnd = DateTime.MaxValue.
            d1 = dt1 ?? DateTime.MaxValue;
            d2 = dt2 ?? DateTime.MaxValue;
            DateStart = d1;
            DateEnd = d2;
            ID = tnvedID;
        }
    }
}
