using System.Linq;
using System.IO;
using System.Xml.Linq;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Domain.Models.Vsklad;
using TemplateXform;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AwesomeAssertions;

namespace DALRETRO.Tests.Vsklad
{
    /// <summary>
    /// Тесты сбора структурированного отчёта о нераспознанных/непривязанных тегах
    /// и сопоставления отчёта списку ошибок для диалога "Результаты загрузки".
    /// </summary>
    [TestClass]
    public class FileImportErrorsTests
    {
        private static readonly XNamespace NsCsdo = "urn:EEC:M:SimpleDataObjects:v0.4.14";

        /// <summary>
        /// Загружает фикстуру из встроенных ресурсов сборки.
        /// </summary>
        private static XDocument LoadFixture(string name)
        {
            // The resource name is the default namespace plus the folder path with dots, so moving
            // or renaming a fixture file breaks the lookup here.
            var resourceName = "DALRETRO.Tests.Vsklad.Fixtures." + name;
            using (var stream = typeof(FileImportErrorsTests).Assembly.GetManifestResourceStream(resourceName))
            {
                // GetManifestResourceStream returns null instead of throwing for an unknown name;
                // without this check the failure would surface later as an unclear
                // NullReferenceException.
                if (stream == null)
                    throw new System.InvalidOperationException("Embedded fixture not found: " + resourceName);
                return XDocument.Load(stream);
            }
        }

        /// <summary>
        /// Возвращает элемент GoodsDeclaration: сам корень документа либо первый
        /// дочерний элемент корня с таким именем.
        /// </summary>
        private static XElement GetGoodsDeclaration(XDocument xdoc)
        {
            // Some fixtures have GoodsDeclaration as the root and others wrap it, so both shapes
            // are accepted; First throws if neither holds.
            if (xdoc.Root.Name.LocalName == "GoodsDeclaration")
                return xdoc.Root;
            return xdoc.Root.Elements().First(e => e.Name.LocalName == "GoodsDeclaration");
        }

        /// <summary>
        /// Контрольный регрессионный тест: добавление отчёта не меняет результат конвертации
        /// (вывод идентичен конвертации без отчёта).
        /// </summary>
        [TestMethod]
        public void Convert_WithReport_OutputIdenticalToConvertWithoutReport()
        {
            // Each conversion loads its own copy of the fixture, so nothing done by the first call
            // can leak into the second.
            var without = Converter.Convert(LoadFixture("keden_small.xml"));

            var report = new ConversionReport();
            var with = Converter.Convert(LoadFixture("keden_small.xml"), report);

            // Comparing the serialized text catches any difference in elements, attributes or
            // order, not just in values.
            with.ToString().Should().Be(without.ToString(),
                "наличие отчёта не должно менять результат конвертации");
        }

        /// <summary>
        /// Сценарий Unrecognized: добавленный в декларацию неизвестный тег попал в отчёт.
        /// </summary>
        [TestMethod]
        public void Convert_WithReport_CollectsUnrecognizedTag()
        {
            var input = LoadFixture("keden_small.xml");
            var declaration = GetGoodsDeclaration(input);
            // The tag is added in the csdo namespace, so it looks like a plausible declaration
            // element rather than being rejected for its namespace.
            declaration.Add(new XElement(NsCsdo + "TestUnknownTag", "тестовое значение"));

            var report = new ConversionReport();
            Converter.Convert(input, report);

            var issue = report.Issues.SingleOrDefault(i =>
                i.Kind == ConversionIssueKind.Unrecognized && i.Name.EndsWith("TestUnknownTag"));
            issue.Should().NotBeNull("тег должен попасть в отчёт как нераспознанный");
            issue.Path.Should().Contain("GoodsDeclaration/TestUnknownTag");
            issue.Value.Should().Be("тестовое значение");
        }

        /// <summary>
        /// Сценарий Unbound: реальный тег из мэппинга (AddressKindCode) на документе,
        /// где он нигде не привязан к свойству шаблона, попадает в отчёт.
        /// </summary>
        [TestMethod]
        public void Convert_WithReport_CollectsUnboundTag()
        {
            var report = new ConversionReport();
            Converter.Convert(LoadFixture("keden_small.xml"), report);

            report.Issues.Should().Contain(i =>
                i.Kind == ConversionIssueKind.Unbound && i.Name == "csdo:AddressKindCode");
        }

        /// <summary>
        /// Дата электронного документа есть в каждой декларации Кеден: она известна шаблону и не
        /// считается нераспознанным тегом.
        /// </summary>
        [TestMethod]
        public void Convert_WithReport_EDocDateTimeIsNoUnrecognizedTag()
        {
            var report = new ConversionReport();
            Converter.Convert(LoadFixture("keden_small.xml"), report);

            report.Issues.Should().NotContain(i => i.Kind == ConversionIssueKind.Unrecognized && i.Name == "csdo:EDocDateTime");
        }

        /// <summary>
        /// Дедупликация: повторяющийся в документе тег даёт одну запись с корректным
        /// количеством, путь индексированный ([*]).
        /// </summary>
        [TestMethod]
        public void Convert_WithReport_DeduplicatesRepeatedTags()
        {
            var report = new ConversionReport();
            Converter.Convert(LoadFixture("keden_small.xml"), report);

            // Single also checks that the repeated tag produced exactly one deduplicated issue; a
            // second entry would fail here before Count is checked.
            var issue = report.Issues.Single(i =>
                i.Kind == ConversionIssueKind.Unbound && i.Name == "casdo:RefReferenceLineId");
            issue.Count.Should().Be(2);
            issue.Path.Should().Contain("[*]");
        }

        /// <summary>
        /// Регрессионный тест без отчёта: нераспознанный тег по-прежнему
        /// молча игнорируется, итоговый шаблон формируется.
        /// </summary>
        [TestMethod]
        public void Convert_WithoutReport_IgnoresUnknownTags()
        {
            var input = LoadFixture("keden_small.xml");
            var declaration = GetGoodsDeclaration(input);
            declaration.Add(new XElement(NsCsdo + "TestUnknownTag", "тестовое значение"));

            var result = Converter.Convert(input);

            // Reaching the root name check shows that the unknown tag neither threw nor stopped
            // the template from being built.
            result.Root.Name.LocalName.Should().Be("ESADout_CU");
        }

        /// <summary>
        /// Сопоставление ОТЧЁТ -> FileImportError: Unrecognized.
        /// </summary>
        [TestMethod]
        public void Mapper_Unrecognized_MapsToUnrecognizedTagError()
        {
            var report = new ConversionReport();
            report.Issues.Add(new ConversionIssue
            {
                Kind = ConversionIssueKind.Unrecognized,
                Name = "csdo:Foo",
                Path = "GoodsDeclaration/Foo",
                Value = "123",
                Count = 3
            });

            var result = new FileImportResult();
            ConversionReportMapper.Map(report, result);

            result.Errors.Should().HaveCount(1);
            var e = result.Errors[0];
            e.Type.Should().Be(FileImportErrorType.UnrecognizedTag);
            e.TypeDisplayName.Should().Be("Нераспознанный тег");
            // The title wording is asserted literally, so changing the display text in the mapper
            // breaks this test.
            e.Title.Should().Contain("csdo:Foo").And.Contain("встречается 3 раз");
            e.Details.Should().Contain("123");
        }

        /// <summary>
        /// Сопоставление ОТЧЁТ -> FileImportError: Unbound, комментарий в строке.
        /// </summary>
        [TestMethod]
        public void Mapper_Unbound_MapsWithComment()
        {
            var report = new ConversionReport();
            report.Issues.Add(new ConversionIssue
            {
                Kind = ConversionIssueKind.Unbound,
                Name = "csdo:Bar",
                Path = "GoodsDeclaration/Bar",
                Comment = "Описание из шаблона",
                Value = "v"
            });

            var result = new FileImportResult();
            ConversionReportMapper.Map(report, result);

            result.Errors[0].Type.Should().Be(FileImportErrorType.UnrecognizedTag);
            result.Errors[0].Title.Should().Contain("не привязан к свойству в шаблоне").And
                .Contain("Описание из шаблона");
            result.Errors[0].Details.Should().Contain("GoodsDeclaration/Bar");
        }

        /// <summary>
        /// Сопоставление ОТЧЁТ -> FileImportError: Error (цепочка исключений раскрыта).
        /// </summary>
        [TestMethod]
        public void Mapper_Error_MapsToLoadErrorWithExceptionChain()
        {
            var report = new ConversionReport();
            report.Issues.Add(new ConversionIssue
            {
                Kind = ConversionIssueKind.Error,
                Name = "csdo:Baz",
                Path = "GoodsDeclaration/Baz",
                Exception = new System.Exception("outer", new System.Exception("inner"))
            });

            var result = new FileImportResult();
            ConversionReportMapper.Map(report, result);

            result.Errors[0].Type.Should().Be(FileImportErrorType.LoadError);
            // The messages are joined outer first with " -> ", so "outer" then "inner" gives
            // exactly "outer -> inner".
            result.Errors[0].Details.Should().Be("outer -> inner");
        }

        /// <summary>
        /// Цепочка исключений в Details ограничена 10 вложенными уровнями.
        /// </summary>
        [TestMethod]
        public void FileImportError_DetailsChain_LimitedTo10()
        {
            // The chain is built inward from e11, so it reads e1 -> e2 -> ... -> e11: eleven
            // levels, where e10 is the last kept and e11 the first dropped.
            System.Exception inner = new System.Exception("e11");
            for (int i = 10; i >= 1; i--)
                inner = new System.Exception("e" + i, inner);

            var err = new FileImportError(FileImportErrorType.LoadError, "t", inner);

            // Checking both ends pins the cut-off exactly: one level more or less would make one
            // of the two checks fail.
            err.Details.Should().Contain("e10").And.NotContain("e11");
        }
    }
}
