/*
 * Builds test products whose field values are derived from an index, and deletes specification and
 * format documents through the application context. The wider CreateProduct overloads call the
 * two-argument one and then overwrite or add fields. DeleteDoc by ID loads the document of the
 * given type and hands it to the matching overload.
 */
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using System;

using DALRETRO.Domain.Enum;

namespace DALRETRO.Tests.Domain
{
    using System;

    using DALRETRO.Domain;
    using DALRETRO.Domain.Models;
    

    /// <summary>
    /// Вспомогательные классы для тестов
    /// </summary>
    public static class TestDomainHelper
    {
        /// <summary>
        /// The base values are set first, so invCost replaces the InvoiceCost taken from the index.
        /// </summary>
        public static Product CreateProduct(int index, string tnvedCode, DALRETRO.Domain.Models.Catalogs.Country originCountry, decimal invCost, Currency invCurr)
        {
            var prod = CreateProduct(index, tnvedCode);
            prod.Country = originCountry;
            prod.InvoiceCost = invCost;
            prod.InvCurrency = invCurr;
            return prod;
        }

        public static Product CreateProduct(int index, string tnvedCode, string groupAttr)
        {
            var prod = CreateProduct(index, tnvedCode);
            prod.GroupAttr = groupAttr;
            return prod;
        }

        public static Product CreateProduct(int index, string tnvedCode)
        {
            // Index 3 gives Article "Test3", Manufacturer "MFC3", and InvoiceCost, Netto,
            // IndivPackCount, Mileage and EngineVolume of 3, while Brutto is always 2000 and Model
            // always "Model". The checks in ProductsTest depend on the Test and MFC prefixes.
            Product prod = new Product(); 
            prod.Article = "Test" + index;
            prod.Manufacturer = "MFC" + index;
            prod.Name = "Name" + index;
            prod.InvoiceCost = (index);
            prod.Netto = index;
            prod.Gost = "ГОСТ" + index;
            prod.Brand = "BRAND" + index;
            prod.Brutto = 2000;
            prod.Grade = "Grade" + index;
            prod.Model = "Model";
            prod.IndivPackCount = index;
            prod.IsPacking = 0;
            prod.ChassisNumber = "ChassisNumber" + index;
            prod.Mileage = index;
            prod.VinCode = "VIN" + index;
            prod.EngineVolume = index;
            prod.EngineNumber = "EngineNumber" + index;
            prod.TnvedCode = tnvedCode;
            // The tree node is fetched from the catalog using the same code that is stored in
            // TnvedCode.
            prod.TnvedTree = AppServices.Context.SessionManager.Catalogs.TnvedTree.GetByCode(tnvedCode);

            return prod;
        }


        
        /// <summary>
        /// Marks the document and its header deleted and clears the products in memory; only the
        /// final SaveSpecification writes the change.
        /// </summary>
        public static void DeleteDoc(Specification doc)
        {
            doc.Delete();
            doc.DocHeader.Delete();
            doc.DocHeader.Products.Clear();
            AppServices.Context.SaveSpecification(doc);
        }

        public static void DeleteDoc(FormatDt doc)
        {
            // The header is unlocked before anything is deleted, and products are cleared before
            // the header and document are marked, in the reverse order from the specification
            // version.
            AppServices.Context.UnlockDocument(doc.DocHeader);
            doc.DocHeader.Products.Clear();
            doc.DocHeader.Delete();
            doc.Delete();
            AppServices.Context.SaveFormatDt(doc);
        }

        public static void DeleteDoc(Guid id, DocType doctype)
        {
            // Document types other than these two match no case, and nothing is deleted.
            switch (doctype)
            {
                case DocType.SpecificDocument:
                    DeleteDoc(AppServices.Context.LoadSpecification(id));
                    break;
                case DocType.FormatDTDocument:
                    DeleteDoc(AppServices.Context.LoadFormatDt(id));
                    break;
            }
        }


    }
}
