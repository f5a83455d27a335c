/*
 * Times product grouping on specification files of increasing size. One manager is run three ways:
 * through the base class's GroupProducts, through an overriding routine, and through that routine
 * without collapsing child nodes per parent. Two flags on the test subclass, IsDefault and
 * UseGroupingNodes, switch between these paths between timed loops. The grouping path builds
 * ProductTreeItem groups and adds a virtual summed product for each group of two or more. It links
 * the members to that product through ParentKeyId and computes a differing-field mask for each
 * product left alone. A second subclass carries its own Execute and a bitwise reduction of node
 * comparison masks.
 */
using DALRETRO.AppServices;
using DALRETRO.AppServices.Grouping;
using DALRETRO.AppServices.Grouping.Comparison;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace DALRETRO.Tests.Grouping
{
    [TestClass]
    public class GroupingDifferenceMaskPerformanceTest : BaseDbTest
    {
        private class FormatDTGroupManagerGetFirstNodeOfEveryRoot : FormatDTGroupManager
        {
            /// <summary>
            /// When true, GroupProducts hands the work to the base class instead of the steps
            /// below.
            /// </summary>
            public bool IsDefault { get; set; }
            /// <summary>
            /// When false, GetChildNodesOfEveryRoot returns every matching item instead of one item
            /// per ParentKeyId.
            /// </summary>
            public bool UseGroupingNodes { get; set; } = true;

            public FormatDTGroupManagerGetFirstNodeOfEveryRoot(FormatDt doc)
                : base(doc)
            {
            }
            /// <summary>
            /// Keeps items that are virtual or have a non-empty ParentKeyId. With grouping, only
            /// the first item of each ParentKeyId value survives, and all items with no ParentKeyId
            /// value share a single group.
            /// </summary>
            protected override IEnumerable<Product> GetChildNodesOfEveryRoot()
            {
                if (!this.UseGroupingNodes)
                {
                    return doc.GroupItems.Where(a => a.IsVirtual || a.ParentKeyId.HasValue && !a.ParentKeyId.Value.Equals(Guid.Empty));
                }
                return doc.GroupItems.Where(a => a.IsVirtual || a.ParentKeyId.HasValue && !a.ParentKeyId.Value.Equals(Guid.Empty)).GroupBy(a => a.ParentKeyId).Select(g => g.First());
            }
            protected override void GroupProducts(FormatDTGroupType groupType)
            {
                if (this.IsDefault)
                {
                    base.GroupProducts(groupType);
                    return;
                }
                // exceptCodes is a static field of FormatDTGroupManager, so clearing it here
                // affects every manager instance.
                FormatDTGroupManager.exceptCodes = null;
                this.UngroupProducts();

                this.GroupProductTreeItems = new List<ProductTreeItem>();

                // Each product either joins the tree item returned by FindSimilarProductInTree for
                // this group type or starts a new one. A tree item holding one product therefore
                // had no similar product.
                foreach (Product product in this.doc.DocHeader.Products)
                {
                    ProductTreeItem productTreeItem = this.FindSimilarProductInTree(product, groupType);

                    if (productTreeItem == null)
                    {
                        this.GroupProductTreeItems.Add(new ProductTreeItem(product));
                    }
                    else
                    {
                        productTreeItem.ProductItems.Add(product);
                    }
                }

                // Adding to doc.DocHeader.Products inside this loop does not disturb the
                // enumeration, because the loop walks GroupProductTreeItems rather than the
                // product list.
                foreach (ProductTreeItem productTreeItem in this.GroupProductTreeItems.Where(e => e.ProductItems.Count > 1))
                {
                    var sumInto = new Product()
                    {
                        IsVirtual = true,
                        DocHeader = this.doc.DocHeader
                    };

                    this.SumInto(sumInto, productTreeItem.ProductItems);

                    doc.DocHeader.Products.Add(sumInto);
                    // The virtual product takes the tree item's ID as KeyId, and every member gets
                    // that same ID as ParentKeyId, which ties the members to their summed parent.
                    sumInto.KeyId = productTreeItem.ID;

                    foreach (Product product in productTreeItem.ProductItems)
                    {
                        // Members whose IsGoodyNameFilled is true have their Name blanked.
                        if (product.IsGoodyNameFilled)
                        {
                            product.Name = "";
                        }
                        product.ParentKeyId = productTreeItem.ID;
                    }
                }

                // Products left on their own get a mask of fields that differ from the grouped
                // nodes; the nodes come from the overridable GetChildNodesOfEveryRoot.
                foreach (ProductTreeItem productTreeItem in this.GroupProductTreeItems.Where(e => e.ProductItems.Count == 1))
                {
                    productTreeItem.ProductItems[0].UnmatchedFieldsGrouping =
                        this.GetDifferentFields(this.GetChildNodesOfEveryRoot(), productTreeItem.ProductItems[0], groupType);
                }

                // Virtual products already received a KeyId from their tree item, so only products
                // still without one get a fresh Guid here.
                foreach (Product p in this.doc.DocHeader.Products.Where(product => product.KeyId == null))
                {
                    p.KeyId = Guid.NewGuid();
                }
            }
        }

       /// <summary>
       /// Holds its own Execute, GroupProducts, GetChildNodesOfEveryRoot and GetDifferentFields.
       /// Execute calls the GroupProducts declared in this class, which uses this class's mask
       /// reduction.
       /// </summary>
       private class FormatDTGroupManagerOptimized : FormatDTGroupManager
       {
            public bool UseGroupingNodes { get; set; } = true;

            public FormatDTGroupManagerOptimized(FormatDt doc)
                : base(doc)
            {
            }

            public void Execute(FormatDTGroupType groupType)
            {
                // None only ungroups, the four listed types group, and any other value throws
                // ArgumentOutOfRangeException.
                switch (groupType)
                {
                    case FormatDTGroupType.None:
                        this.UngroupProducts();
                        break;
                    case FormatDTGroupType.UseGroupAttribute:
                    case FormatDTGroupType.UseGroupAttributeAndAnnex1:
                    case FormatDTGroupType.Tnved:
                    case FormatDTGroupType.TnvedAndAnnex1:
                        this.GroupProducts(groupType);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("groupType");
                }
            }

            /// <summary>
            /// Follows the same steps as the override in the class above, but its calls to
            /// GetDifferentFields and GetChildNodesOfEveryRoot resolve to the versions declared in
            /// this class.
            /// </summary>
            private void GroupProducts(FormatDTGroupType groupType)
            {
                FormatDTGroupManager.exceptCodes = null;
                this.UngroupProducts();

                this.GroupProductTreeItems = new List<ProductTreeItem>();

                foreach (Product product in this.doc.DocHeader.Products)
                {
                    ProductTreeItem productTreeItem = this.FindSimilarProductInTree(product, groupType);

                    if (productTreeItem == null)
                    {
                        this.GroupProductTreeItems.Add(new ProductTreeItem(product));
                    }
                    else
                    {
                        productTreeItem.ProductItems.Add(product);
                    }
                }

                foreach (ProductTreeItem productTreeItem in this.GroupProductTreeItems.Where(e => e.ProductItems.Count > 1))
                {
                    var sumInto = new Product()
                    {
                        IsVirtual = true,
                        DocHeader = this.doc.DocHeader
                    };

                    this.SumInto(sumInto, productTreeItem.ProductItems);

                    doc.DocHeader.Products.Add(sumInto);
                    sumInto.KeyId = productTreeItem.ID;

                    foreach (Product product in productTreeItem.ProductItems)
                    {
                        if (product.IsGoodyNameFilled)
                        {
                            product.Name = "";
                        }
                        product.ParentKeyId = productTreeItem.ID;
                    }
                }

                foreach (ProductTreeItem productTreeItem in this.GroupProductTreeItems.Where(e => e.ProductItems.Count == 1))
                {
                    productTreeItem.ProductItems[0].UnmatchedFieldsGrouping =
                        this.GetDifferentFields(this.GetChildNodesOfEveryRoot(), productTreeItem.ProductItems[0], groupType);
                }

                foreach (Product p in this.doc.DocHeader.Products.Where(product => product.KeyId == null))
                {
                    p.KeyId = Guid.NewGuid();
                }
            }

            protected IEnumerable<Product> GetChildNodesOfEveryRoot()
            {
                if (!UseGroupingNodes)
                {
                    return doc.GroupItems.Where(a => a.IsVirtual || a.ParentKeyId.HasValue && !a.ParentKeyId.Value.Equals(Guid.Empty));
                }

                return doc.GroupItems.Where(a => a.IsVirtual || a.ParentKeyId.HasValue && !a.ParentKeyId.Value.Equals(Guid.Empty))
                    .GroupBy(a => a.ParentKeyId)
                    .Select(g => g.First());
            }

            private GroupingFieldMask GetDifferentFields(IEnumerable<Product> groupedProducts, Product ungroupedProduct, FormatDTGroupType groupType)
            {
                // Nodes are compared in parallel. Without AsOrdered the pairs come back in no
                // fixed order, which does not change the result because they are only combined
                // with OR and AND below.
                var products = groupedProducts.AsParallel().Select(nodeProduct =>
                {
                    var begin = this.CompareProductsMask(nodeProduct, ungroupedProduct, groupType);

                    // The annex mask is computed only for annex group types when both products
                    // share a TnvedCode that is in the exception list; otherwise it is zero.
                    var annex = this.IsAnnexGroupType && nodeProduct.TnvedCode == ungroupedProduct.TnvedCode && this.ContainsInExceptionList(nodeProduct.TnvedCode) 
                    ? this.CompareExceptionFields(nodeProduct, ungroupedProduct) : (GroupingFieldMask)0;
                   
                    return (begin, annex);
                }).ToList();

                // With no nodes at all, common stays zero, so the result is zero.
                var common = (GroupingFieldMask)0;
                var mask = (GroupingFieldMask)0;
                var common_ex = (GroupingFieldMask)0;
                var mask_ex = (GroupingFieldMask)0;

                foreach (var (nodeMask, annexMask) in products)
                {
                    common |= nodeMask;
                    // mask gathers the OR of inverted node masks, so ~mask below is the AND of all
                    // node masks: a bit survives only if every node set it. Example: node masks
                    // 110 and 011 give common 111 and ~mask 010, so the result is 010.
                    mask |= ~nodeMask;

                    // Zero annex masks are skipped so that nodes which did not qualify for the
                    // annex comparison cannot clear bits from the annex AND.
                    if (annexMask != 0)
                    {
                        common_ex |= annexMask;
                        mask_ex |= ~annexMask;
                    }                  
                }

                var invertedMask = ~mask;  // инверсия маски

                // If no annex mask was nonzero, mask_ex stays zero and invertedMaskEx is all ones,
                // so the plain result is returned. Otherwise the AND of the annex masks is OR-ed
                // into it.
                if (this.IsAnnexGroupType)
                {
                    var invertedMaskEx = ~mask_ex;
                    if (invertedMaskEx != ~(GroupingFieldMask)0)
                        return (common & invertedMask) | invertedMaskEx;
                }
                return common & invertedMask;
            }
        }

        [TestMethod]
        [DeploymentItem(@"TestData\Specifications\15k products.spec")]
        [DeploymentItem(@"TestData\Specifications\10k products.spec")]
        [DeploymentItem(@"TestData\Specifications\5k products.spec")]
        [DeploymentItem(@"TestData\Specifications\1k products.spec")]
        [DeploymentItem(@"TestData\Specifications\500 products.spec")]
        [DeploymentItem(@"TestData\Specifications\250 products.spec")]
        [DeploymentItem(@"TestData\Specifications\100 products.spec")]
        public void TestGetDifferentFieldsPerformance()
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(GetCurrentPath());

            // Ordering by file length makes the smallest specification run first.
            var files = directoryInfo.GetFileSystemInfos("*.spec", SearchOption.AllDirectories)
                .OrderBy(a => new FileInfo(a.FullName).Length);

            foreach (var file in files)
            {
                var doc = DALRETRO.AppServices.Context.LoadFormatDtFile(file.FullName);
                var manager = new FormatDTGroupManagerGetFirstNodeOfEveryRoot(doc);

                Console.WriteLine($"Кол-во товаров в спецификации:  {doc.Items.Count}");

                // Инициализация
                manager.Execute(FormatDTGroupType.Tnved);
                manager.Execute(FormatDTGroupType.None);

                // The first timed loop measures the base class's GroupProducts.
                manager.IsDefault = true;

                var type = FormatDTGroupType.Tnved;

                var sp = Stopwatch.StartNew();

                for (int i = 0; i < 100; i++)
                {
                    manager.Execute(type);
                }

                sp.Stop();

                Console.WriteLine($"Время выполнения оригинальной группировки: {sp.ElapsedMilliseconds} мс ({sp.ElapsedMilliseconds / 1000 } сек), average: {sp.ElapsedMilliseconds/1000/100.0}");

                // The second timed loop measures the override, with one node per ParentKeyId
                // passed to GetDifferentFields.
                manager.IsDefault = false;

                sp.Restart();
                for (int i = 0; i < 100; i++)
                {
                    manager.Execute(type);
                }

                Console.WriteLine($"Время выполнения измененной группировки: {sp.ElapsedMilliseconds} мс ({sp.ElapsedMilliseconds / 1000} сек), average: {sp.ElapsedMilliseconds / 1000 / 100.0}");

                // The third timed loop keeps the override but passes every matching node to
                // GetDifferentFields.
                manager.UseGroupingNodes = false;
                sp.Restart();

                for (int i = 0; i < 100; i++)
                {
                    manager.Execute(type);
                }
                sp.Stop();

                Console.WriteLine($"Время выполнения измененной группировки без группировки GetFirstNodeOfEveryRoot: {sp.ElapsedMilliseconds} мс ({sp.ElapsedMilliseconds / 1000} сек), average: {sp.ElapsedMilliseconds / 1000 / 100.0}");
            }
        }
        /// <summary>
        /// Rebuilds the path up to the first "DALRETRO" folder and appends
        /// bin\TestData\Specifications; without such a folder, the whole current directory is
        /// returned.
        /// </summary>
        public static string GetCurrentPath()
        {
            var testPath = "";
            // Splits on backslashes only, so a Windows-style path is expected.
            var Path = System.IO.Directory.GetCurrentDirectory()
                .Split('\\');

            foreach (var dir in Path)
            {
                if (dir == "DALRETRO")
                {
                    testPath = System.IO.Path.Combine(testPath, dir);
                    testPath = System.IO.Path.Combine(testPath, @"bin\TestData\Specifications");
                    break;
                }
                testPath = System.IO.Path.Combine(testPath, dir);
                // A trailing backslash after each segment turns a drive segment such as "C:" into
                // "C:\". Path.Combine("C:", "src") would otherwise give the drive-relative
                // "C:src". Example: C:\src\DALRETRO\Tests yields
                // C:\src\DALRETRO\bin\TestData\Specifications.
                if (testPath[testPath.Length - 1] != '\\')
                {
                    testPath += "\\";
                }
            }
            return testPath;
        }
    }
}
