/*
 * Copies a five-product specification into a FormatDt and drives GroupManager over it: every
 * grouping mode, ungrouping names, a report, the pre-grouping check and the refused electronic
 * copy. A1, A2 and A3 share a code and China, A1 and A2 also share G1, B1 has another code, and A4
 * differs from A1 only by country. Each mode therefore merges a different set. Each test builds a
 * fresh document because grouping changes GroupItems and the products' parent links.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AwesomeAssertions;
using ClosedXML.Excel;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Grouping;
using DALRETRO.AppServices.Reports;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Reports;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Grouping
{
    /// <summary>
    /// Спецификация переносится в ДТ и группируется каждым способом группировки; электронная копия ДТ.
    /// </summary>
    [TestClass]
    public class FormatDTGroupingModesTest
    {
        /// <summary>
        /// Two countries make A4 differ from A1 only by country, which separates WriteOffGroup from
        /// the Tnved modes.
        /// </summary>
        private static readonly Country China = new Country { ID = Guid.NewGuid(), Code = "156" };
        private static readonly Country Germany = new Country { ID = Guid.NewGuid(), Code = "276" };

        [ClassInitialize]
        public static void Init(TestContext context)
        {
            EmptyUserFields.Initialize();
        }

        private static Product NewProduct(string name, string code, Country country, string groupAttr, decimal cost)
        {
            // Brand is derived from the name, so no two products share a brand.
            return new Product { Name = name, TnvedCode = code, Country = country, GroupAttr = groupAttr, InvoiceCost = cost, Brand = "BRAND " + name };
        }

        private static Specification NewSpecification()
        {
            var specification = Context.CreateSpecification("Спецификация");
            specification.DocHeader.Products.Add(NewProduct("A1", "2208201400", China, "G1", 10m));
            specification.DocHeader.Products.Add(NewProduct("A2", "2208201400", China, "G1", 20m));
            specification.DocHeader.Products.Add(NewProduct("A3", "2208201400", China, "G2", 30m));
            specification.DocHeader.Products.Add(NewProduct("B1", "0101101000", China, "G1", 40m));
            specification.DocHeader.Products.Add(NewProduct("A4", "2208201400", Germany, "G1", 50m));
            return specification;
        }

        [TestMethod]
        public void GroupSpecificationInFormatDT_ByEachMode()
        {
            // Each value holds one string per expected group: member names sorted and joined by
            // commas. UnGroup expects no groups. The Tnved modes merge A3 despite G2,
            // WriteOffGroup also takes A4 despite its other country, and no mode merges B1.
            var expected = new Dictionary<FormatDTGroupType, string[]>
            {
                [FormatDTGroupType.UnGroup] = new string[0],
                [FormatDTGroupType.UseGroupAttribute] = new[] { "A1,A2" },
                [FormatDTGroupType.UseGroupAttributeAndAnnex1] = new[] { "A1,A2" },
                [FormatDTGroupType.Tnved] = new[] { "A1,A2,A3" },
                [FormatDTGroupType.TnvedAndAnnex1] = new[] { "A1,A2,A3" },
                [FormatDTGroupType.WriteOffGroup] = new[] { "A1,A2,A3,A4" },
            };

            foreach (var mode in expected)
            {
                FormatDt formatDt = Context.CreateNewFormatDTbyDoc(NewSpecification());
                formatDt.Items.Count.Should().Be(5);

                var manager = GroupManager.GetGroupManager(formatDt);
                // Сначала другой способ: повторная группировка заменяет прежние группы
                manager.Execute(FormatDTGroupType.Tnved);
                // Grouping by Tnved first means each mode is checked as a regrouping. A leftover
                // Tnved group would make the member lists fail.
                manager.Execute(mode.Key);

                var groups = formatDt.GroupItems.Where(p => p.IsVirtual).ToList();
                // A group's members are the Items whose ParentKeyId equals its KeyId. Sorting the
                // names makes the comparison independent of item order.
                var members = groups.Select(g => string.Join(",", formatDt.Items.Where(p => p.ParentKeyId == g.KeyId).Select(p => p.Name).OrderBy(n => n)));
                members.Should().Equal(mode.Value, "способ {0}", mode.Key);

                foreach (var group in groups)
                {
                    // Стоимость виртуального товара - сумма стоимостей товаров группы
                    group.InvoiceCost.Should().Be(formatDt.Items.Where(p => p.ParentKeyId == group.KeyId).Sum(p => p.InvoiceCost));
                    // Every expected group is made of A products with this code, so the group row
                    // must carry it too.
                    group.TnvedCode.Should().Be("2208201400");
                }
                // Items still holds the five products, because the group rows appear only in
                // GroupItems.
                formatDt.Items.Count.Should().Be(5);
                // The ungrouped count is 5 minus the group size. For Tnved, 5 - 3 = 2 (B1 and A4);
                // for WriteOffGroup, 5 - 4 = 1. UnGroup expects 0, not 5.
                manager.UngroupedProductsCount.Should().Be(mode.Value.Length == 0 ? 0 : 5 - mode.Value[0].Split(',').Length);
            }
        }

        [TestMethod]
        public void GroupAndUngroup_GoodsWithGroupName_KeepTheirNames()
        {
            FormatDt formatDt = Context.CreateNewFormatDTbyDoc(NewSpecification());
            foreach (var product in formatDt.Items)
                product.GoodyName = "НАПИТКИ";
            var manager = GroupManager.GetGroupManager(formatDt);

            // All products share one GoodyName. Their own names must still come through grouping
            // and ungrouping unchanged and in the original order.
            manager.Execute(FormatDTGroupType.Tnved);
            formatDt.Items.Select(p => p.Name).Should().Equal("A1", "A2", "A3", "B1", "A4");
            manager.Execute(FormatDTGroupType.UnGroup);
            formatDt.Items.Select(p => p.Name).Should().Equal("A1", "A2", "A3", "B1", "A4");
        }

        /// <summary>
        /// Отчет для транзитной декларации KEDEN перечисляет товары так, как они идут в декларацию:
        /// строку группы и несгруппированные товары.
        /// </summary>
        [TestMethod]
        public void KedenTransitReport_GroupedDT_ListsGroupRowAndUngroupedGoods()
        {
            FormatDt formatDt = Context.CreateNewFormatDTbyDoc(NewSpecification());
            GroupManager.GetGroupManager(formatDt).Execute(FormatDTGroupType.Tnved);
            var template = new ReportTemplate();
            template.Parameters.Add(new ReportParameter { ParameterType = ParameterType.Name, Name = "Наименование" });
            template.Parameters.Add(new ReportParameter { ParameterType = ParameterType.InvoiceCost, Name = "Стоимость" });
            var fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");

            try
            {
                new FormatDTKedenTransitReportBuilder(formatDt).Build(template, fileName);

                using (var workbook = new XLWorkbook(fileName))
                {
                    // Skip(1) drops the header row. After Tnved grouping, A1 to A3 appear as one
                    // row named A1 costing 10 + 20 + 30 = 60, followed by B1 and A4 with their own
                    // costs.
                    workbook.Worksheet(1).RowsUsed().Skip(1)
                        .Select(r => (r.Cell(1).GetString(), r.Cell(2).GetValue<decimal>()))
                        .Should().BeEquivalentTo(new[] { ("A1", 60m), ("B1", 40m), ("A4", 50m) });
                }
            }
            finally
            {
                // Removes the temporary workbook whether or not the assertions passed.
                File.Delete(fileName);
            }
        }

        [TestMethod]
        public void CheckBeforeGrouping_GroupedProductsWithoutCountryOrCurrency_AreErrors_DocumentUnchanged()
        {
            FormatDt formatDt = Context.CreateNewFormatDTbyDoc(NewSpecification());
            var manager = GroupManager.GetGroupManager(formatDt);
            // Every product gets the same currency first, so only the two changes below can
            // differ.
            var usd = new DALRETRO.Domain.Models.Catalogs.Currency { ID = Guid.NewGuid(), Alpha3 = "USD" };
            foreach (var product in formatDt.Items)
                product.InvCurrency = usd;
            // Товар без страны, который объединился бы с другими, и одиночный товар без валюты (не объединяется - не ошибка)
            formatDt.Items.Single(p => p.Name == "A2").Country = null;
            formatDt.Items.Single(p => p.Name == "B1").InvCurrency = null;

            // UseGroupAttribute expects no error, because A2 without a country merges with
            // nothing. WriteOffGroup ignores country and would merge A2 with A1, A3 and A4, so A2
            // is reported. B1 lacks a currency but stays alone in both modes.
            manager.CheckIsFlkExisitErorrs(FormatDTGroupType.UseGroupAttribute).Should().BeFalse();
            manager.CheckIsFlkExisitErorrs(FormatDTGroupType.WriteOffGroup).Should().BeTrue();
            manager.ErrorList.Select(e => e.Product.Name).Should().Equal("A2");
            // The check must leave the document without group rows.
            formatDt.GroupItems.Any(p => p.IsVirtual).Should().BeFalse();
        }

        [TestMethod]
        public void ElCopy_WithoutLicence_IsRefusedAndNoFileWritten()
        {
            FormatDt formatDt = Context.CreateNewFormatDTbyDoc(NewSpecification());
            GroupManager.GetGroupManager(formatDt).Execute(FormatDTGroupType.Tnved);
            // The top level is the group row plus the products that have no parent.
            var top = formatDt.GroupItems.Where(p => p.IsVirtual || p.ParentKeyId == null).ToList();
            var fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

            // В этой среде нет ключа, лицензия не действует: выгрузка отказывается
            Action build = () => ElCopyBuilder.Build(formatDt, fileName, null, top, null);

            // Any exception type passes, as long as its message contains the fragment лиценз.
            build.Should().Throw<Exception>().WithMessage("*лиценз*");
            // The refusal must come before anything is written to the target path.
            File.Exists(fileName).Should().BeFalse();
        }
    }
}
