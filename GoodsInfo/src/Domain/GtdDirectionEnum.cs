/*
 * Import or export direction, stored as a byte.
 */
namespace GoodsInfo.Domain
{
    public enum GtdDirectionEnum : byte
    {
        Import = 0x1,
        Export = 0x2
    }
}
