/*
 * Tests the TnvedTree catalog: lookups of one code through several query methods, PerfCounter
 * timing of repeated loads, a raw Dapper query over the session connection, consistency checks on
 * date ranges and parent stop dates, and the statuses that ValidateTnved returns. DateBetweeen
 * feeds RangesAreCrossed, which CheckForRange applies to every pair of entries sharing a Key so
 * that any overlapping date span fails the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Dapper;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using DALRETRO.Core;
using System.Text;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using static DALRETRO.AppServices.Context;
namespace DALRETRO.Tests.Domain.RepositoryTests
{
    [TestClass]
    public class TnvedTreeRepositoryTest : BaseDbTest
    {
        [TestMethod, TestCategory("RepositoryAccess")]
        public void TnvedTreeLocalRepository_GetAllOrdered()
        {
            var perfTimer = new PerfCounter();

            // Timer readings are never asserted; only the non-null results of two identical loads
            // are checked.
            perfTimer.Start();
            Assert.IsNotNull(SessionManager.Catalogs.TnvedTree.GetAll().OrderBy(t => t.Code));
            perfTimer.Start();
            Assert.IsNotNull(SessionManager.Catalogs.TnvedTree.GetAll().OrderBy(t => t.Code));
        }

        [TestMethod, TestCategory("RepositoryAccess")]
        public void TnvedTreeRepository_GetByCodeTest()
        {
            TnvedTree tnved = SessionManager.Catalogs.TnvedTree.GetByCode("2208201400");
            Assert.IsNotNull(tnved);
            Assert.AreEqual<string>("2208201400", tnved.Code);
            Assert.IsNotNull(tnved.Name);
            Assert.IsNotNull(tnved.Unit);
            Assert.AreEqual<string>("831", tnved.Unit.Code);
            // Substring(0, 8) takes exactly the length of the expected word and throws if the name
            // is shorter.
            Assert.AreEqual<string>("АРМАНЬЯК", tnved.Name.Substring(0, 8));
        }



        [TestMethod, TestCategory("RepositoryAccess")]
        public void TnvedTreeRepository_GetAll10()
        {
            TnvedTree tnved = SessionManager.Catalogs.TnvedTree.GetAll10Ordered().SingleOrDefault(e => e.Code == "2208201400");
            Assert.IsNotNull(tnved);
            Assert.AreEqual<string>("2208201400", tnved.Code);
            Assert.IsNotNull(tnved.Name);
            Assert.AreEqual<string>("АРМАНЬЯК", tnved.Name.Substring(0, 8));
        }

        [TestMethod, TestCategory("RepositoryAccess")]
        public void TnvedTreeRepository_GetAllOrdered()
        {
            TnvedTree tnved = SessionManager.Catalogs.TnvedTree.GetAllOrdered().SingleOrDefault(e => e.Code == "2208201400");
            Assert.IsNotNull(tnved);
            Assert.AreEqual<string>("2208201400", tnved.Code);
            Assert.IsNotNull(tnved.Name);
            Assert.AreEqual<string>("АРМАНЬЯК", tnved.Name.Substring(0, 8));
        }

        [TestMethod, TestCategory("RepositoryAccess")]
        public void TnvedTreeRepository_GetAllSpeed()
        {
            PerfCounter perfTimer = new PerfCounter();
            perfTimer.Start();

            TnvedTree tnved = SessionManager.Catalogs.TnvedTree.GetByCode("2208201400");

            perfTimer.Finish();

            Assert.AreEqual<string>("2208201400", tnved.Code);


            perfTimer.Start();

            // The first and second loads for the current time are timed separately; only the
            // second result is asserted non-empty.
            var firstResult = SessionManager.Catalogs.TnvedTree.GetAllOrdered(DateTime.Now);

            perfTimer.Finish();

            perfTimer.Start();

            var secondResult = SessionManager.Catalogs.TnvedTree.GetAllOrdered(DateTime.Now);

            perfTimer.Finish();

            Assert.IsTrue(secondResult.Any());
        }



        [TestMethod, TestCategory("RepositoryAccess")]
        public void TnvedTreeRepository_AllCodesAccessTreeName()
        {
            PerfCounter perfTimer = new PerfCounter();
            var listData = SessionManager.Catalogs.TnvedTree.GetAll();

            perfTimer.Start();
            // ToDictionary throws on a duplicate key, so this also requires every ID to be
            // distinct while TreeName is read for each entry.
            listData.ToDictionary(tnvedTree => tnvedTree.ID.ToString(), tnvedTree => tnvedTree.TreeName + tnvedTree.Name);
            perfTimer.Finish();
        }

        [TestMethod, TestCategory("RepositoryAccess")]
        public void TnvedTreeRepository_CheckAllCodesHaveTreeValueName()
        {
            // The left join keeps tree rows that have no TnvedTreeValues row with a matching
            // OwnerID, and "ttv.ID is null" selects only those, so each result is a tree entry
            // lacking a value row.
            var beforeMap = Session.Connection.Query<TnvedTree>("select tt.* from Catalogs.TnvedTrees tt left join Catalogs.TnvedTreeValues ttv on ttv.OwnerID = tt.ID where ttv.ID is null").ToList();
            Assert.AreEqual<int>(0, beforeMap.Count(), "Must be ZERO records!!");
        }


        [TestMethod, TestCategory("RepositoryAccess")]
        public void TnvedTreeRepository_CheckAssignValue()
        {
            Product p = new Product();
            TnvedTree t = SessionManager.Catalogs.TnvedTree.GetByCode("2208201400");
            Assert.IsNotNull(t);
            Assert.AreEqual<string>("2208201400", t.Code);
            // After all three assignments, both TnvedCode and the attached tree must still carry
            // the same code.
            p.TnvedCode = "2208201400";
            p.TnvedTree = t;
            p.Unit = t.Unit;

            Assert.AreEqual<string>("2208201400", p.TnvedCode);
            Assert.AreEqual<string>("2208201400", p.TnvedTree.Code);

        }

        /// <summary>
        /// DateTime.Compare yields -1, 0 or 1, so this means datestart &lt;= date &lt;= dateend,
        /// inclusive at both ends; a date equal to dateend returns true.
        /// </summary>
        private bool DateBetweeen(DateTime date, DateTime datestart, DateTime dateend)
        {
            int dt1 = DateTime.Compare(date, datestart);
            int dt2 = DateTime.Compare(date, dateend);
            return ((dt1 == 1 || dt1 == 0) && (dt2 == -1 || dt2 == 0));
        }
        /// <summary>
        /// Spans cross when any endpoint of one lies inside the other, and spans that only share an
        /// endpoint count as crossing. Checking both directions catches containment: for days 1–31
        /// against 10–20, the first two checks fail and the third finds 10 inside 1–31.
        /// </summary>
        private bool RangesAreCrossed(DateDiap d1, DateDiap d2)
        {
            if (DateBetweeen(d1.DateStart, d2.DateStart, d2.DateEnd))
                return true;
            if (DateBetweeen(d1.DateEnd, d2.DateStart, d2.DateEnd))
                return true;

            if (DateBetweeen(d2.DateStart, d1.DateStart, d1.DateEnd))
                return true;
            if (DateBetweeen(d2.DateEnd, d1.DateStart, d1.DateEnd))
                return true;

            return false;
        }

        private void CheckForRange(ICollection<TnvedTree> list)
        {
            // The nested loops compare each unordered pair once, because j starts after i; a group
            // of n entries gives n(n-1)/2 comparisons.
            List<DateDiap> values = new List<DateDiap>(list.Count + 1);
            values.AddRange(list.Select(tnvedTree => new DateDiap(tnvedTree.StartDate, tnvedTree.StopDate, tnvedTree.ID)));

            for (int i = 0; i < values.Count - 1; i++)
            {
                DateDiap I = values[i];
                for (int j = i + 1; j < values.Count; j++)
                {
                    DateDiap J = values[j];
                    Assert.IsFalse(RangesAreCrossed(I, J), string.Format("Dates is crossed between records '{0}' and '{1}'", I.ID, J.ID));
                }
            }
        }

        [TestMethod, TestCategory("RepositoryAccess")]
        public void TnvedTreeRepository_CheckValidateTreeDateRange()
        {
            // Only Keys shared by more than one entry are checked, and all entries with the same
            // Key must have date spans that do not overlap.
            foreach (var it in SessionManager.Catalogs.TnvedTree.GetAll().GroupBy(l => l.Key).Where(g => g.Count() > 1).Select(g => new { Key = g.Key, Value = g.ToList() }))
                CheckForRange(it.Value);
        }

        [TestMethod, TestCategory("RepositoryAccess")]
        public void TnvedTreeRepository_CheckValidateTree()
        {
            // Entries are ordered by Key descending and only the first 100 are examined below.
            var list = SessionManager.Catalogs.TnvedTree.GetAll().OrderByDescending(e => e.Key);

            Assert.IsTrue(list.Any());

            StringBuilder sb = new StringBuilder();

            foreach (var elem in list.Take(100))
            {
                // The parent is resolved as of now, and an entry whose parent is not found is
                // skipped.
                var parent = SessionManager.Catalogs.TnvedTree.GetByIdTnvedTree(elem.Parent, DateTime.Now);
                if (parent != null)
                {
                    // An entry is reported when its parent stopped before now while the entry
                    // itself has no stop date. Every such case is collected so that one failure
                    // lists them all.
                    if (parent.StopDate != null && parent.StopDate < DateTime.Now)
                    {
                        if (elem.StopDate == null)
                        {
                            var str = string.Format("wtf! ParentStopDate={0} CURdate=NULL CURCode={1} CURstartdate={2}", parent.StopDate, elem.Code, elem.StartDate);
                            sb.AppendLine(str);
                        }
                    }
                }
            }

            if (sb.Length > 0)
                Assert.Fail(Environment.NewLine + sb);
        }

        [TestMethod, TestCategory("RepositoryAccess")]
        public void TnvedTreeRepository_CheckValidateCode()
        {
            // The same ten-digit text is validated against one tnved object that each later step
            // mutates, so each case inherits the fields set before it.
            string text = "0123456789";

            TnvedTree tnved = null;

            // A null catalog entry must give NotMatchCatalogs; this call uses the overload without
            // a date.
            if (SessionManager.Catalogs.TnvedTree.ValidateTnved(text, tnved) != TnvedStatus.NotMatchCatalogs)
                Assert.Fail("Статус должен быть NotMatchCatalogs");

            tnved = new TnvedTree();
            tnved.Code = "0123456789";
            tnved.StopDate = new DateTime(2014, 1, 16);
            // The stop date falls one day before the check date, so the code is expected to be out
            // of force.
            if (SessionManager.Catalogs.TnvedTree.ValidateTnved(text, tnved, new DateTime(2014, 1, 17)) != TnvedStatus.CodeNotWork)
                Assert.Fail("Статус должен быть CodeNotWork");

            tnved.StartDate = new DateTime(2014, 1, 15);
            tnved.StopDate = null;
            // With no stop date, a check date one day before the start date must also give
            // CodeNotWork.
            if (SessionManager.Catalogs.TnvedTree.ValidateTnved(text, tnved, new DateTime(2014, 1, 14)) != TnvedStatus.CodeNotWork)
                Assert.Fail("Статус должен быть CodeNotWork");

            tnved.StartDate = new DateTime(2014, 1, 15);
            // A check date equal to the start date must be Valid, so the start bound is inclusive.
            if (SessionManager.Catalogs.TnvedTree.ValidateTnved(text, tnved, new DateTime(2014, 1, 15)) != TnvedStatus.Valid)
                Assert.Fail("Статус должен быть Valid");

            tnved.Code = "01234567";
            // An eight-character catalog code checked against the ten-digit text must give
            // NotCompletedCode.
            if (SessionManager.Catalogs.TnvedTree.ValidateTnved(text, tnved, new DateTime(2014, 1, 15)) != TnvedStatus.NotCompletedCode)
                Assert.Fail("Статус должен быть NotCompletedCode");
        }
    }
}
