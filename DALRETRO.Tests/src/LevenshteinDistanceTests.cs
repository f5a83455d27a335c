using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests
{
    /// <summary>
    /// Тесты Расстояния Левенштейна
    /// </summary>
    [TestClass]
    public class LevenshteinDistanceTests : BaseTest
    {
    }
}
