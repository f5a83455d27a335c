/*
 * Tests of the static Context facade on documents held in memory. They cover copying a
 * declaration, copying a posted FS expense, making a declaration from a specification, a new FS
 * expense with its declaration, connecting without the connection file, and the licence check for
 * an administrator. Tests that set Context.SessionManager reset it in finally, because it is
 * static state shared by every test in the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AwesomeAssertions;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Authorize;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using Microsoft.VisualStudio.TestTools.UnitTesting;

// The namespace is not DALRETRO.Tests.AppServices: that name would hide DALRETRO.AppServices for
// the test files in DALRETRO.Tests.* that write AppServices.Context.
namespace DALRETRO.Tests.AppServicesCore
{
    /// <summary>
    /// Документы в памяти через фасад Context: создание, копия, ДТ по спецификации; подключение без файла подключения.
    /// </summary>
    [TestClass]
    public class ContextDocumentsTests
    {
        /// <summary>
        /// The IsInitialized guard keeps a user-field type already set up by another test class in
        /// the same run.
        /// </summary>
        [ClassInitialize]
        public static void Init(TestContext context)
        {
            // Products need the user-field type; no user fields are configured here.
            if (!UserFieldsHelper.IsInitialized)
                UserFieldsHelper.InitType(null);
        }

        private static Product NewProduct(string article) => new Product { Article = article, Manufacturer = "MFC" };

        [TestMethod]
        public void CreateDocumentCopy_IsANewDocumentWithItsOwnCopiesOfTheRows()
        {
            var source = Context.CreateFormatDt("INIT_DOC");
            source.Items.Add(NewProduct("A1"));
            source.Items.Add(NewProduct("A2"));

            // The copy needs new IDs for the document, its header and each product. Its products
            // are marked Added and belong to the copy's header, and none shares an ID with the
            // source's products.
            var copy = Context.CreateDocumentCopy(source);

            copy.ID.Should().NotBe(source.ID);
            copy.DocHeader.ID.Should().NotBe(source.DocHeader.ID);
            copy.DocHeader.Name.Should().Be("INIT_DOC");
            copy.Items.Select(p => p.Article).Should().Equal("A1", "A2");
            copy.DocHeader.Products.Should().OnlyContain(p => p.State == PersistentState.Added && p.DocHeader == copy.DocHeader);
            copy.DocHeader.Products.Select(p => p.ID).Should().NotIntersectWith(source.DocHeader.Products.Select(p => p.ID));
        }

        [TestMethod]
        public void CreateDocumentCopy_OfAPostedFSExpense_IsUnsavedAndNotPosted()
        {
            var source = Context.CreateFSExpense("Расход");
            source.DocHeader.Number = 12;
            source.IsHeld = true;
            source.IsPartReserve = true;
            source.FormatDt.DocHeader.Number = 13;
            source.FormatDt.IsHeld = true;

            // Copying clears the number and the posting and reserve flags on both the expense and
            // its declaration, while the source keeps IsHeld true.
            var copy = Context.CreateDocumentCopy(source);

            copy.DocHeader.Number.Should().Be(0);
            copy.IsHeld.Should().BeNull();
            copy.IsPartReserve.Should().BeNull();
            copy.FormatDt.DocHeader.Number.Should().Be(0);
            copy.FormatDt.IsHeld.Should().BeNull();
            source.IsHeld.Should().BeTrue();
        }

        [TestMethod]
        public void CreateNewFormatDTbyDoc_TakesTheSpecificationRowsIntoADeclaration()
        {
            var specification = Context.CreateSpecification("Спецификация");
            specification.DocHeader.Number = 7;
            specification.Items.Add(NewProduct("Test1"));
            specification.Items.Add(NewProduct("Test2"));

            // The specification itself must stay a SpecificDocument; the result is a new
            // declaration, numbered 0, with the articles in the same order.
            var formatDt = Context.CreateNewFormatDTbyDoc(specification);

            formatDt.ID.Should().NotBe(specification.ID);
            formatDt.DocHeader.DocType.Should().Be(DocType.FormatDTDocument);
            formatDt.DocHeader.Number.Should().Be(0);
            formatDt.Items.Select(p => p.Article).Should().Equal("Test1", "Test2");
            specification.DocHeader.DocType.Should().Be(DocType.SpecificDocument);
        }

        [TestMethod]
        public void CreateFSExpense_ComesWithItsOwnDeclaration()
        {
            var expense = Context.CreateFSExpense("Новый");

            expense.DocHeader.DocType.Should().Be(DocType.FSExpense);
            expense.FormatDt.Should().NotBeNull();
            expense.FormatDt.DocHeader.DocType.Should().Be(DocType.FSExpense);
            // FormatDtID must carry the ID of the expense's own declaration.
            expense.FormatDtID.Should().Be(expense.FormatDt.ID);
        }

        [TestMethod]
        public void Connect_WithoutTheUdlFile_ReportsItAndOpensNoSession()
        {
            // As a precondition, the run directory from Context.GetPath() must hold no connection
            // file, or the test cannot reach its case.
            File.Exists(Path.Combine(Context.GetPath(), Context.UdlFileName)).Should().BeFalse();

            // Connect reports failure through its return value and the out exception, and leaves
            // SessionManager null.
            Context.Connect(Guid.NewGuid(), out var exception).Should().BeFalse();

            exception.Should().BeOfType<FileNotFoundException>();
            Context.SessionManager.Should().BeNull();
        }

        /// An administrator, whom the roles allow everything, is logged in: only the licence refuses.
        [TestMethod]
        public void AllowLic_WithoutTheProgramLicence_RefusesEverything()
        {
            // As a precondition, the licence data in this run does not allow the program.
            Info.LicContext.LicenseData.IsAllowDALRETRO.Should().BeFalse();
            // The user manager is cast to set CurrentUser directly: one role with IsAdministrator,
            // and no login.
            var session = new DALRETRO.Domain.SessionManager(Guid.Empty);
            ((DALRETRO.Domain.Internal.UserManager)session.UserManager).CurrentUser = new User
            {
                Name = "Администратор",
                RoleLinks = new List<RoleLink> { new RoleLink { Role = new Role { IsAdministrator = true } } }
            };
            Context.SessionManager = session;
            try
            {
                Context.CurrentUser.IsAdmin().Should().BeTrue();

                // The licence check and the feature check both refuse even though IsAdmin is true.
                Context.AllowLic(LicItem.DtDoc, LicOper.Create).Should().BeFalse();
                Context.AllowFeature(Feature.BaseSpecification).Should().BeFalse();
            }
            finally
            {
                Context.SessionManager = null;
            }
        }
    }
}
