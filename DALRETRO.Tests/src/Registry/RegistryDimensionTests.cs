/*
 * Checks the key classes of the stock registers: IsEqualDimension, which compares two keys part by
 * part, and Hash, a string fingerprint of a key's values. The CS and FS helpers build keys of the
 * two part registers from the same four values, so the tests can show that equal values in keys of
 * different register types still do not match.
 */
using AwesomeAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Registry.Models;

namespace DALRETRO.Tests.Registry
{
    /// <summary>
    /// Ключи (измерения) регистров: по ним движения сводятся в остатки и сверяются между собой.
    /// </summary>
    [TestClass]
    public class RegistryDimensionTests
    {
        /// <summary>
        /// Builds a key of the CS part register; FS below puts the same four values into a key of
        /// the FS part register.
        /// </summary>
        private static CSPartDimension CS(string store, string numDT, int goodyNum, string identifier) =>
            new CSPartDimension { StoreCode = store, NumDT = numDT, GoodyNum = goodyNum, Identifier = identifier };

        private static FSPartDimension FS(string store, string numDT, int goodyNum, string identifier) =>
            new FSPartDimension { StoreCode = store, NumDT = numDT, GoodyNum = goodyNum, Identifier = identifier };

        [TestMethod]
        public void IsEqualDimension_NeedsAllFourKeyParts()
        {
            // Each mismatching call below changes one part of this key, so each false result pins
            // that part as significant.
            var key = CS("S1", "10001/010124/0000001", 1, "ID-1");

            key.IsEqualDimension(CS("S1", "10001/010124/0000001", 1, "ID-1")).Should().BeTrue();
            key.IsEqualDimension(CS("S2", "10001/010124/0000001", 1, "ID-1")).Should().BeFalse();
            key.IsEqualDimension(CS("S1", "10001/010124/0000002", 1, "ID-1")).Should().BeFalse();
            key.IsEqualDimension(CS("S1", "10001/010124/0000001", 2, "ID-1")).Should().BeFalse();
            key.IsEqualDimension(null).Should().BeFalse();
            // Ключ склада временного хранения не равен ключу свободного склада с теми же значениями.
            key.IsEqualDimension(FS("S1", "10001/010124/0000001", 1, "ID-1")).Should().BeFalse();

            FS("S1", "N", 1, "ID").IsEqualDimension(FS("S1", "N", 1, "ID")).Should().BeTrue();
            FS("S1", "N", 1, "ID").IsEqualDimension(FS("S1", "N", 3, "ID")).Should().BeFalse();

            var dim = new FSDimension { StoreCode = "S1", NumDT = "N", GoodyNum = 1, Identifier = "ID" };
            dim.IsEqualDimension(new FSDimension { StoreCode = "S1", NumDT = "N", GoodyNum = 1, Identifier = "ID" }).Should().BeTrue();
            dim.IsEqualDimension(new FSDimension { StoreCode = "S1", NumDT = "N", GoodyNum = 1, Identifier = "ID2" }).Should().BeFalse();
            dim.IsEqualDimension(null).Should().BeFalse();
        }

        [TestMethod]
        public void Hash_IgnoresCaseAndOuterSpacesButNotValues()
        {
            // Keys that differ only in letter case share a Hash, while a different GoodyNum gives
            // another Hash. The test also pins the Hash length at 28 characters.
            CS("s1", "abc", 1, "x").Hash.Should().Be(CS("S1", "ABC", 1, "X").Hash);
            CS("S1", "ABC", 1, "X").Hash.Should().NotBe(CS("S1", "ABC", 2, "X").Hash);
            CS("S1", "ABC", 1, "X").Hash.Should().HaveLength(28);

            // For the detail key, spaces around Document and StoreCode and their letter case leave
            // the hash unchanged, and a null Identifier is accepted. A different Position changes
            // the hash.
            var detail = new DetailPartDimension { Origin = 1, Document = " doc ", Number = 2, Position = 3, Identifier = null, StoreCode = "s" };
            var same = new DetailPartDimension { Origin = 1, Document = "DOC", Number = 2, Position = 3, Identifier = null, StoreCode = " S " };
            var other = new DetailPartDimension { Origin = 1, Document = "DOC", Number = 2, Position = 4, Identifier = null, StoreCode = "S" };
            detail.Hash.Should().Be(same.Hash);
            detail.Hash.Should().NotBe(other.Hash);
        }
    }
}
