/*
 * Declares three expectation kinds, Date, Number and Shown, in the Excel import test namespace.
 */
namespace DALRETRO.Tests.Import.Excel
{
    enum BenchExpect
    {
        Date,
        Number,
        Shown,
    }
}
