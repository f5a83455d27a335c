/*
 * Base for every test class here. Its attributes have MSTest deploy the listed runtime libraries
 * alongside the tests, and it exposes the framework's per-test context.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests
{
    /// <summary>
    /// Базовый класс для всех тестов
    /// </summary>
    [TestClass]
    [DeploymentItem("Aladdin.HASP.Envelope.dll")]
    [DeploymentItem("Aladdin.HASP.EnvelopeRuntime.dll")]
    [DeploymentItem("apidsp_windows.dll")]
    [DeploymentItem("apidsp_windows_x64.dll")]
    [DeploymentItem("hasp_net_windows.dll")]
    [DeploymentItem("hasp_windows_65918.dll")]
    [DeploymentItem("hasp_windows_x64_65918.dll")]
    [DeploymentItem("haspdnert.dll")]
    [DeploymentItem("haspdnert_x64.dll")]
    [DeploymentItem("EntityFramework.SqlServer.dll")]
    public class BaseTest
    {
        private TestContext testContextInstance;

        /// <summary>
        /// MSTest assigns this before each test method runs, giving the test access to run
        /// information.
        /// </summary>
        public TestContext TestContext
        {
            get => testContextInstance;
            set => testContextInstance = value;
        }
    }
}
