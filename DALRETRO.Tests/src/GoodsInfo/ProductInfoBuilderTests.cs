/*
 * Tests the HTML of the product information report. Report passes a fixed export input through
 * GetHTML, and Signature pulls the hex signature out of the result. Private static builders are
 * reached through CallBuilder by reflection, so these tests depend on their names and parameter
 * lists. The last test goes through CatalogsService with an in-memory code catalog and a
 * connection that cannot succeed, and resets the shared Context.SessionManager afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using AwesomeAssertions;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Services;
using DALRETRO.Domain;
using DALRETRO.Domain.Catalog.Internal;
using GoodsInfo;
using GoodsInfo.Domain;
using GoodsInfo.ProductInfo;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.GoodsInfo
{
    /// <summary>
    /// Отчет "Информация о товаре" (ProductInfoBuilder) в той части, что работает без SQL Server:
    /// ставки и меры берутся из объектов, а не из базы; дата до 2011 года не обращается к базе.
    /// </summary>
    [TestClass]
    public class ProductInfoBuilderTests
    {
        /// <summary>
        /// Expected strings are joined with the platform newline, matching what the builder writes.
        /// </summary>
        private static readonly string NL = Environment.NewLine;

        /// <summary>
        /// Only ProductName varies between calls, so any difference between two reports comes from
        /// the name alone.
        /// </summary>
        private static string Report(string productName)
        {
            var data = new InputData
            {
                Direction = GtdDirectionEnum.Export,
                Tnved = "8471300000",
                TnvedName = "Машины вычислительные портативные",
                ProductName = productName,
                Date = new DateTime(2010, 12, 31),
                CodeLat2 = "KG",
                AppName = "DALRETRO",
                AppVer = "1.0",
                SpravVer = 5
            };
            var options = new ProductInfoViewOptions { Title = "Информация о товаре", ShowRates = true, ShowMeras = true, ShowSbor = true };
            return ProductInfoBuilder.GetHTML("Data Source=127.0.0.1", data, options);
        }

        private static string Signature(string html)
        {
            // Takes the uppercase hex digits after the label; with no match Groups[1].Value is
            // empty, which the 32-digit check would reject.
            return Regex.Match(html, "Цифровая подпись: ([0-9A-F]*)</font>").Groups[1].Value;
        }

        private static object CallBuilder(string method, params object[] args)
        {
            // GetMethod returns null if the method is renamed or made public, and Invoke wraps any
            // exception the method throws in TargetInvocationException.
            return typeof(ProductInfoBuilder).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        [TestMethod]
        public void GetHTML_ReportBefore2011ShowsNoRatesAndSignsItsTextIgnoringCaseAndSpaces()
        {
            var html = Report("Laptop  Acer");

            // Each empty section prints its heading followed by a newline, <br>, a newline and the
            // empty text.
            html.Should().Contain("Вывоз из Кыргызской Республики (Экспорт)")
                .And.Contain("<font size=\"4\">Laptop  Acer</font>")
                .And.Contain("<b>Таможенная пошлина:</b></font>" + NL + "<br>" + NL + "<font size=\"3\">отсутствует</font>")
                .And.Contain("<b>Меры нетарифного регулирования</b></font>" + NL + "<br>" + NL + "<font size=\"3\">отсутствуют</font>")
                .And.Contain("<b>Прочая информация</b></font>" + NL + "<br>" + NL + "<font size=\"3\">отсутствует</font>")
                .And.NotContain("Акциз");
            // Exactly thirty-two uppercase hex digits.
            Signature(html).Should().MatchRegex("^[0-9A-F]{32}$");
            // LAPTOP ACER differs from the first name only in case and in the double space, and
            // gives the same signature.
            Signature(Report("LAPTOP ACER")).Should().Be(Signature(html));
            // A different word in the name changes the signature.
            Signature(Report("Laptop Asus")).Should().NotBe(Signature(html));
        }

        [TestMethod]
        public void GetTableRates_AddsCommentAndCountriesRowAndGraysOldRates()
        {
            // A decree with a URL is printed as a link showing its number and date.
            var decree = new GovermentInfo { Number = "№ 10", DateStr = "01.01.2020", URL = "http://127.0.0.1/10" };
            var rates = new List<RateInfo>
            {
                new RateInfo { RateString = "5 %", BeginDateStr = "01.01.2020", PPBegins = decree, Comment = "Кроме запчастей", CountryNames = { "Китай", "Индия" } },
                new RateInfo { RateString = "12 %", BeginDateStr = "01.01.2019", EndDateStr = "31.12.2019", PPEnds = new GovermentInfo { Number = "№ 7" }, IsOld = true },
                new RateInfo { RateString = "20 %", RateType = RateType.Antideping, CountryNames = { "Китай" } },
            };

            // Takes the list of rates and returns the table markup as a string.
            var table = (string)CallBuilder("GetTableRates", rates);

            // Trace: the 5 % rate has a comment and countries, so it spans two rows, and its
            // second row joins the countries with a comma and no space. The old 12 % rate has
            // neither, so it spans one row, is gray with the inactive note, and shows its end
            // decree, which has no URL, as blue text. The 20 % antidumping rate also spans two
            // rows but gets no Только для line for its country.
            table.Should().Contain("<td width=\"20%\" rowspan=\"2\"><font size=\"3\" color=\"black\"><b>5 %</font></b></td>")
                .And.Contain("<font size=\"3\" color=\"black\">01.01.2020</font><br><font size=\"3\"><a href=\"http://127.0.0.1/10\" target=\"_blank\">№ 10 от 01.01.2020</a></font>")
                .And.Contain("<td colspan=\"2\"><font size=\"3\" color=\"black\">Кроме запчастей</font><BR><font size=\"3\" color=\"gray\">(Только для: Китай,Индия)</font></td>")
                .And.Contain("<td width=\"20%\" rowspan=\"1\"><font size=\"3\" color=\"gray\"><b>12 %<BR>(Ставка не действует)</font></b></td>")
                .And.Contain("31.12.2019</font><br><font size=\"3\" color=\"#0000FF\">№ 7</font>")
                .And.Contain("<td width=\"20%\" rowspan=\"2\"><font size=\"3\" color=\"black\"><b>20 %</font></b></td>")
                .And.NotContain("(Только для: Китай)");
        }

        [TestMethod]
        public void RateTypeStr_NamesTheSpecialDutyAndTheCustomsFeeApart()
        {
            // Casting by number ties the names to the values 7 and 8 of RateType, whatever the
            // members are called.
            new RateInfo { RateType = (RateType)7 }.RateTypeStr.Should().Be("Специальная пошлина");
            new RateInfo { RateType = (RateType)8 }.RateTypeStr.Should().Be("Таможенный сбор");
        }

        [TestMethod]
        public void FillMNR_ListsActsWithAmendingActAndMeasuresWithCodeComments()
        {
            var act = new ActInfo
            {
                ActName = "Решение № 30 от 21.04.2015",
                ActUrl = "http://127.0.0.1/30",
                ChildAct = new ActInfo { ActName = "Решение № 5 от 01.02.2016" }
            };
            // Only this measure has code comments, which become a nested list under it.
            act.Meras.Add(new MeraInfo { MeraName = "Лицензирование", CodeComments = { "кроме бывших в употреблении" } });
            act.Meras.Add(new MeraInfo { MeraName = "Разрешительный порядок" });
            var sb = new StringBuilder();

            // Arguments are the buffer written to, the acts, the heading and the text for no acts;
            // the list is not empty, so that text is not printed.
            CallBuilder("FillMNR", sb, new List<ActInfo> { act }, "Меры нетарифного регулирования", "отсутствуют");

            // The act with a URL is a link, while the amending act without one is blue text after
            // с изменениями. The measure without code comments is followed by <br> instead of a
            // nested list.
            sb.ToString().Should().Be(
                "<font size=\"4\" color=\"blue\"><b>Меры нетарифного регулирования</b></font>" + NL + "<br>" + NL + "<br>" + NL +
                "<font size=\"3\"><a href=\"http://127.0.0.1/30\" target=\"_blank\">Решение № 30 от 21.04.2015</a></font>" + NL +
                "<font size=\"3\">с изменениями </font><font size=\"3\" color=\"#0000FF\">Решение № 5 от 01.02.2016</font>" + NL +
                "<ul>" + NL +
                "<li><font size=\"3\" color=\"black\">Лицензирование</font>" + NL + "<ul>" + NL + "<li><font size=\"3\" color=\"black\">кроме бывших в употреблении</font>" + NL + "</ul>" + NL +
                "<li><font size=\"3\" color=\"black\">Разрешительный порядок</font>" + NL + "<br>" + NL +
                "</ul>" + NL);
        }

        [TestMethod]
        public void GetGoodsHelp_BuildsTheReportFromTheProgramsDatabase()
        {
            // Port 1 with a one-second timeout makes the connection fail quickly.
            var session = new SessionManager(Guid.NewGuid()) { Connection = new SqlConnection("Data Source=127.0.0.1,1;Connect Timeout=1") };
            var catalogs = new StaticCatalogs(session);
            var code = new DALRETRO.Domain.Models.Catalogs.TnvedTree { Code = "8471300000", Name = "Машины вычислительные портативные", StartDate = new DateTime(2007, 1, 1) };
            // The catalog holds only the requested code; both it and Catalogs are set on the
            // session by reflection.
            typeof(StaticCatalogs).GetProperty("TnvedTree").SetValue(catalogs, new TnvedTreeCatalog(new Dictionary<Guid, DALRETRO.Domain.Models.Catalogs.TnvedTree> { { code.ID, code } }));
            typeof(SessionManager).GetProperty("Catalogs").SetValue(session, catalogs);
            Context.SessionManager = session;
            try
            {
                // Reading .Result wraps the task's exception in AggregateException.
                Func<string> help = () => new CatalogsService().GetGoodsHelp(GoodsHelpDirection.Import, "8471300000", new DateTime(2024, 5, 1), true).Result;

                // Отчет строится по базе программы: здесь она недоступна, и ошибка приходит от SQL Server.
                help.Should().Throw<AggregateException>().WithInnerException<SqlException>();
            }
            finally
            {
                // Context.SessionManager is shared state, so it is cleared even when the assertion
                // fails.
                Context.SessionManager = null;
            }
        }
    }
}
