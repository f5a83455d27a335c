/*
 * Tests how a FormatDt document's products are grouped, checked and saved. Each test creates a
 * document through Context, adds products to DocHeader.Products with TestDomainHelper, and only
 * then gets a group manager, either by constructor or through GroupManager.GetGroupManager. It
 * then runs Execute or CheckIsFlkExisitErorrs with a FormatDTGroupType. Results are read from the
 * manager's GroupProductTreeItems and ErrorList, and from the document's Items and GroupItems,
 * where virtual products link to their members through KeyId and ParentKeyId. Several tests also
 * save through Context.SaveFormatDt and reload through LoadFormatDt to check that the grouping
 * survives persistence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AwesomeAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Grouping;
using DALRETRO.Core;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Tests.Domain;

namespace DALRETRO.Tests.Grouping
{

  /// <summary>
  /// Context and Session come from BaseDbTest. Only GroupSave deletes the document it saves.
  /// </summary>
  [TestClass]
  public class FormatDtGroupingTest : BaseDbTest
  {
    /// <summary>
    /// Three products that share one code, grouped by Tnved, are expected to form exactly one tree
    /// item holding all three.
    /// </summary>
    [TestMethod]
    public void FormatDTGrouping_Execute_GroupTnved1Test()
    {
      FormatDt docFormat = Context.CreateFormatDt("Новый");
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2208201400"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2208201400"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2208201400"));
      // This test builds the manager with its constructor. Most later tests get one from
      // GroupManager.GetGroupManager instead.
      FormatDTGroupManager groupManager = new FormatDTGroupManager(docFormat);

      groupManager.Execute(FormatDTGroupType.Tnved);
      Assert.IsNotNull(groupManager.GroupProductTreeItems);
      Assert.AreEqual(1, groupManager.GroupProductTreeItems.Count);
      Assert.AreEqual(3, groupManager.GroupProductTreeItems[0].ProductItems.Count);
    }

    /// <summary>
    /// The indexed asserts below expect the three-product group at index 0, the position of its
    /// code's first appearance. If groups were sorted by code, "0101101000" would come before
    /// "2208201400" and both asserts would fail.
    /// </summary>
    [TestMethod]
    public void FormatDTGrouping_Execute_GroupTnved2Test()
    {
      FormatDt docFormat = Context.CreateFormatDt("Новый");

      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2208201400"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2208201400"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2208201400"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(4, "0101101000"));

      FormatDTGroupManager groupManager = new FormatDTGroupManager(docFormat);
      groupManager.Execute(FormatDTGroupType.Tnved);
      Assert.IsNotNull(groupManager.GroupProductTreeItems);
      Assert.AreEqual(2, groupManager.GroupProductTreeItems.Count);

      Assert.AreEqual(3, groupManager.GroupProductTreeItems[0].ProductItems.Count);
      Assert.AreEqual(1, groupManager.GroupProductTreeItems[1].ProductItems.Count);
    }

    /// <summary>
    /// After Tnved grouping, exactly one virtual product is expected in GroupItems, and every entry
    /// of Items must point to it through ParentKeyId.
    /// </summary>
    [TestMethod]
    public void FormatDTGrouping_WriteKeyTest()
    {
      FormatDt docFormat = Context.CreateFormatDt("Новый");
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2208201400"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2208201400"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2208201400"));

      FormatDTGroupManager groupManager = new FormatDTGroupManager(docFormat);

      groupManager.Execute(FormatDTGroupType.Tnved);
      // Single throws on zero or several matches, so this line already enforces exactly one
      // virtual product before the asserts run.
      Product product = docFormat.GroupItems.Single(e => e.IsVirtual);

      Assert.IsNotNull(product);
      Assert.IsNotNull(product.KeyId, "Не указан key группировки");

      var keyId = product.KeyId.Value;
      // The loop would pass with no checks at all if Items were empty.
      // FormatDTGrouping_Tnved_2Test shows that Items keeps all three products.
      foreach (var productItem in docFormat.Items)
      {
        Assert.AreEqual(keyId, productItem.ParentKeyId);
      }
    }

    /// <summary>
    /// Items keeps only the three originals, while GroupItems holds them plus the added virtual
    /// product: 3 + 1 = 4.
    /// </summary>
    [TestMethod]
    public void FormatDTGrouping_Tnved_2Test()
    {
      FormatDt docFormat = Context.CreateFormatDt("Новый");

      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2208201400"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2208201400"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2208201400"));

      FormatDTGroupManager groupManager = new FormatDTGroupManager(docFormat);

      groupManager.Execute(FormatDTGroupType.Tnved);
      Assert.AreEqual(3, docFormat.Items.Count);
      Assert.AreEqual(4, docFormat.GroupItems.Count, "Количество товаров не соответствует");
      Assert.IsNotNull(docFormat.GroupItems.Single(e => e.IsVirtual), "Не создан виртуальный товар!");
    }

    /// <summary>
    /// Two codes give two virtual products, so GroupItems counts 5 + 2 = 7. Product number 4 is
    /// added twice, and both copies stay in Items, so duplicates are not merged.
    /// </summary>
    [TestMethod]
    public void FormatDTGrouping_Tnved_Test()
    {
      FormatDt docFormat = Context.CreateFormatDt("Новый");

      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2208201400"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2208201400"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2208201400"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(4, "0101101000"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(4, "0101101000"));

      FormatDTGroupManager groupManager = new FormatDTGroupManager(docFormat);

      groupManager.Execute(FormatDTGroupType.Tnved);
      Assert.AreEqual(5, docFormat.Items.Count);
      Assert.AreEqual(7, docFormat.GroupItems.Count, "Количество товаров не соответствует");
      int virtualItemCount = docFormat.GroupItems.Count(e => e.IsVirtual);
      Assert.AreEqual(2, virtualItemCount);

      // The count of 2 is asserted above, so First and Last refer to two different virtual
      // products and both need a KeyId.
      Assert.IsNotNull(docFormat.GroupItems.First(e => e.IsVirtual).KeyId);
      Assert.IsNotNull(docFormat.GroupItems.Last(e => e.IsVirtual).KeyId);
    }

    /// <summary>
    /// Group attribute GR1 is on three products, but only products 1 and 2 also share a code. The
    /// expected single virtual product with two children, rather than three, means the grouping key
    /// combines code and attribute. It also means groups of one get no virtual product.
    /// </summary>
    [TestMethod]
    public void FormatDTGrouping_UseGroupAttributeTest()
    {
      FormatDt docFormat = Context.CreateFormatDt("Новый");

      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2208201400", "GR1"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2208201400", "GR1"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2208201400", "GR3"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(4, "0101101000", "GR1"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(4, "0101101000", "GR2"));

      GroupManager.GetGroupManager(docFormat).Execute(FormatDTGroupType.UseGroupAttribute);

      Product product = docFormat.GroupItems.Single(e => e.IsVirtual);
      Assert.IsNotNull(product.KeyId, "product.KeyID == null!");
      var key = product.KeyId.Value;

      // Members are found by matching their ParentKeyId to the virtual product's KeyId, not by
      // position.
      var count = docFormat.Items.Count(e => e.ParentKeyId == key);
      Assert.AreEqual(2, count);
    }

    /*
     * Проверка на флк с 2-ч одинаковых товаров
     * */
    [TestMethod]
    public void FormatDTGrouping_FlkExecute()
    {
      FormatDt docFormat = Context.CreateFormatDt("Новый");
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2208201400"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2208201400"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2208201400"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(4, "0101101000"));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(4, "0101101000"));

      // The FLK check runs without any prior Execute. It uses the same five codes as Flk2Execute
      // but the short CreateProduct overload, without country, cost or currency. Errors are
      // expected here and none there, so the outcome depends on those fields.
      var groupManager = GroupManager.GetGroupManager(docFormat);
      var isError = groupManager.CheckIsFlkExisitErorrs(FormatDTGroupType.UseGroupAttribute);
      var errorList = groupManager.ErrorList;

      Assert.IsTrue(isError);
      Assert.IsNotNull(errorList);
      Assert.IsTrue(errorList.Count > 0);
    }

    /*
      Проверка на флк с товары отличаются (стоимость и страна происх.)
    */
    [TestMethod]
    public void FormatDTGrouping_Flk2Execute()
    {
      FormatDt docFormat = Context.CreateFormatDt("Новый");
      // First throws if the currency catalog is empty, so this test and the ones below need at
      // least one currency in the database.
      Country countryRus = Session.Catalogs.Country.GetByCode("004");
      Currency currency = Session.Catalogs.Currency.GetAllOrdered().First();
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2208201400", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2208201400", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2208201400", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(4, "0101101000", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(4, "0101101000", countryRus, 10.00m, currency));

      var groupManager = GroupManager.GetGroupManager(docFormat);
      var isError = groupManager.CheckIsFlkExisitErorrs(FormatDTGroupType.UseGroupAttribute);
      var errorList = groupManager.ErrorList;

      // ErrorList is expected to be an empty list, not null, when the check finds no errors.
      Assert.IsFalse(isError);
      Assert.IsNotNull(errorList);
      Assert.IsTrue(errorList.Count == 0);
    }

    /// <summary>
    /// Each of the three products costs 10.00, so the virtual product's InvoiceCost is expected to
    /// be their sum: 10.00 + 10.00 + 10.00 = 30.00. The expected name "Name1" depends on how
    /// TestDomainHelper names the products it creates.
    /// </summary>
    [TestMethod]
    public void FormatDTGrouping_SumInVirtual()
    {
      FormatDt docFormat = Context.CreateFormatDt("Новый");
      Country countryRus = Session.Catalogs.Country.GetByCode("004");
      Currency currency = Session.Catalogs.Currency.GetAllOrdered().First();
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2208201400", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2208201400", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2208201400", countryRus, 10.00m, currency));

      var groupManager = GroupManager.GetGroupManager(docFormat);
      groupManager.Execute(FormatDTGroupType.Tnved);

      Product product = docFormat.GroupItems.Single(e => e.IsVirtual);
      Assert.AreEqual(30.00m, product.InvoiceCost);
      Assert.AreEqual("Name1", product.Name);
    }

    [TestMethod]
    public void FormatDTGrouping_GrouppWithExceptTnved()
    {
      FormatDt docFormat = Context.CreateFormatDt("Новый");
      Country countryRus = Session.Catalogs.Country.GetByCode("004");
      Currency currency = Session.Catalogs.Currency.GetAllOrdered().First();

      // Every code in this list is distinct, and product i gets number i + 1 and cost i, so the
      // costs run from 0 through 12.
      string[] tnvedList =
      {
        "2710197100",
        "2710197500",
        "2710198200",
        "2710198400",
        "2710198600",
        "2710198800",
        "2710199200",
        "2710199400",
        "2710199800",
        "2710209000",
        "3403191000",
        "3403199000",
        "3403990000"
      };
      // Count() on an array is the LINQ extension and gives the same value as Length, here 13.
      var count = tnvedList.Count();
      for (var i = 0; i < count; i++)
      {
        docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(i + 1, tnvedList[i], countryRus, i, currency));
      }

      var groupManager = GroupManager.GetGroupManager(docFormat);
      // The assert expects TnvedAndAnnex1 to create no virtual product for any of these codes.
      groupManager.Execute(FormatDTGroupType.TnvedAndAnnex1);

      Assert.IsFalse(docFormat.GroupItems.Any(e => e.IsVirtual));
    }

    [TestMethod]
    public void FormatDTGrouping_GroupUngroup()
    {
      FormatDt docFormat = Context.CreateFormatDt("Новый");
      Country countryRus = Session.Catalogs.Country.GetByCode("004");
      Currency currency = Session.Catalogs.Currency.GetAllOrdered().First();
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2208201400", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2208201400", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2208201400", countryRus, 10.00m, currency));

      var groupManager = GroupManager.GetGroupManager(docFormat);
      groupManager.Execute(FormatDTGroupType.Tnved);

      int count = docFormat.GroupItems.Count(e => e.IsVirtual);
      Assert.AreEqual(1, count, "Не найден виртуальный товар");

      // UnGroup on the same manager is expected to remove every virtual product from GroupItems.
      groupManager.Execute(FormatDTGroupType.UnGroup);
      count = docFormat.GroupItems.Count(e => e.IsVirtual);
      Assert.AreEqual(0, count, "Должны были удалится виртуальные товары");

      // No assert follows, so this step fails only if saving the ungrouped document throws.
      Context.SaveFormatDt(docFormat);
    }

    [TestMethod]
    public void FormatDTGrouping_GroupUngroupBIG()
    {
      FormatDt docFormat = Context.CreateFormatDt("Новый");
      Country countryRus = Session.Catalogs.Country.GetByCode("004");
      Currency currency = Session.Catalogs.Currency.GetAllOrdered().First();

      // A thousand products share one code and are numbered 0 through 999, so Tnved is still
      // expected to build a single virtual product.
      for (int i = 0; i < 1000; i++)
      {
        docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(i, "2208201400", countryRus,
          10.00m, currency));
      }
      var groupManager = GroupManager.GetGroupManager(docFormat);
      groupManager.Execute(FormatDTGroupType.Tnved);
      int cnt = docFormat.GroupItems.Count(e => e.IsVirtual);
      Assert.AreEqual(1, cnt, "Не найден виртуальный товар");

      // PerfCounter times only the UnGroup call between Start and Finish. The timing is never
      // asserted, so it cannot change the result.
      PerfCounter perf = new PerfCounter();
      perf.Start();
      groupManager.Execute(FormatDTGroupType.UnGroup);
      perf.Finish();
      cnt = docFormat.GroupItems.Count(e => e.IsVirtual);

      Assert.AreEqual(0, cnt, "Должны были удалится виртуальные товары");

      Context.SaveFormatDt(docFormat);
    }

    [TestMethod]
    public void FormatDTGrouping_GroupFirstGroupNext()
    {
      FormatDt docFormat = Context.CreateFormatDt("Новый");
      Country countryRus = Session.Catalogs.Country.GetByCode("004");
      Currency currency = Session.Catalogs.Currency.GetAllOrdered().First();
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2710197100", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2710197100", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2710197100", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(4, "2208201400", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(5, "2208201400", countryRus, 10.00m, currency));

      var groupManager = GroupManager.GetGroupManager(docFormat);
      // Two codes with several products each give two virtual products under Tnved.
      groupManager.Execute(FormatDTGroupType.Tnved);
      var count = docFormat.GroupItems.Count(e => e.IsVirtual);
      Assert.AreEqual(2, count, "Не найдены виртуальные товары");

      // Running a second grouping type on the same manager is expected to leave one virtual
      // product, not add to the earlier two. The earlier virtual products must therefore be
      // replaced. The count of 1 also implies that TnvedAndAnnex1 leaves the "2710197100" trio
      // ungrouped.
      groupManager.Execute(FormatDTGroupType.TnvedAndAnnex1);
      count = docFormat.GroupItems.Count(e => e.IsVirtual);
      Assert.AreEqual(1, count, "Не найден виртуальный товар");
    }

    [TestMethod]
    public void FormatDTGrouping_GroupSave()
    {
      FormatDt docFormat = Context.CreateFormatDt("Новый");
      Country countryRus = Session.Catalogs.Country.GetByCode("004");
      Currency currency = Session.Catalogs.Currency.GetAllOrdered().First();
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2208201400", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2208201400", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2208201400", countryRus, 10.00m, currency));

      GroupManager.GetGroupManager(docFormat).Execute(FormatDTGroupType.Tnved);

      Context.SaveFormatDt(docFormat);

      // Deleting the saved document keeps this test's row from staying in the database.
      TestDomainHelper.DeleteDoc(docFormat);
    }

    [TestMethod]
    public void FormatDTGrouping_GroupSaveUngroupSave()
    {
      FormatDt docFormat = Context.CreateFormatDt("Новый");
      Country countryRus = Session.Catalogs.Country.GetByCode("004");
      Currency currency = Session.Catalogs.Currency.GetAllOrdered().First();
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2208201400", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2208201400", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "2208201400", countryRus, 10.00m, currency));

      var groupManager = GroupManager.GetGroupManager(docFormat);
      groupManager.Execute(FormatDTGroupType.Tnved);
      // GroupingType is set by the test itself before saving, so the reload below does not depend
      // on Execute setting it.
      docFormat.GroupingType = FormatDTGroupType.Tnved;

      int count = docFormat.GroupItems.Count(e => e.IsVirtual);
      Assert.AreEqual(1, count, "Не найден виртуальный товар");

      Context.SaveFormatDt(docFormat);

      var docId = docFormat.ID;
      FormatDt docLoadFormat = Context.LoadFormatDt(docId);

      // A fresh manager is built from the loaded document. It must group again and then ungroup,
      // which checks that a reloaded, already-grouped document can be ungrouped down to zero
      // virtual products.
      var groupManagerLoad = GroupManager.GetGroupManager(docLoadFormat);
      groupManagerLoad.Execute(FormatDTGroupType.Tnved);
      groupManagerLoad.Execute(FormatDTGroupType.UnGroup);
      count = docLoadFormat.GroupItems.Count(e => e.IsVirtual);
      Assert.AreEqual(0, count, "Должны были удалится виртуальные товары");
      Context.SaveFormatDt(docLoadFormat);
    }


    [TestMethod]
    public void FormatDTGrouping_GroupSaveUngroupSaveCheckKey()
    {
      FormatDt docFormat = Context.CreateFormatDt("Новый");
      Country countryRus = Session.Catalogs.Country.GetByCode("004");
      Currency currency = Session.Catalogs.Currency.GetAllOrdered().First();
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(1, "2208201400", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(2, "2208201400", countryRus, 10.00m, currency));
      docFormat.DocHeader.Products.Add(TestDomainHelper.CreateProduct(3, "9608109900", countryRus, 10.00m, currency));

      var groupManager = GroupManager.GetGroupManager(docFormat);
      // Grouping, ungrouping and regrouping run in turn before saving. Products 1 and 2 share a
      // code and product 3 does not, so one virtual product is expected.
      groupManager.Execute(FormatDTGroupType.TnvedAndAnnex1);
      groupManager.Execute(FormatDTGroupType.UnGroup);
      groupManager.Execute(FormatDTGroupType.Tnved);
      docFormat.GroupingType = FormatDTGroupType.Tnved;

      int count = docFormat.GroupItems.Count(e => e.IsVirtual);
      Assert.AreEqual(1, count, "Ко-во вирт. товаров не соответствует!");

      Context.SaveFormatDt(docFormat);
      Guid docId = docFormat.ID;

      // ToDictionary throws on a duplicate ID, so each product in GroupItems must have a unique
      // ID.
      Dictionary<Guid, Guid?> checkItems = docFormat.GroupItems.ToDictionary(productItem => productItem.ID,
        productItem => productItem.KeyId);
      Dictionary<Guid, Guid?> loadItems = Context.LoadFormatDt(docId).GroupItems.ToDictionary(productItem => productItem.ID,
      productItem => productItem.KeyId);

      // Only the saved items are looped over, so extra items in the loaded document would not be
      // noticed. A saved item missing after load makes the indexer throw KeyNotFoundException,
      // which also fails the test.
      foreach (var item in checkItems)
      {
        Guid? keyIdLoad = loadItems[item.Key];
        Assert.AreEqual(item.Value, keyIdLoad, "НЕ соответствует ключ!!");
      }
    }
  }
}
