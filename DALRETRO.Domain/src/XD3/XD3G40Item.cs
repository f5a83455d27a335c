/*
 * Mutable data holder whose properties are set after construction. The nullable decimals keep a
 * missing amount separate from zero, while DocDate and QtyWriteOff stay at DateTime.MinValue and 0
 * when they are never set.
 */
using System;

namespace DALRETRO.Domain.XD3;

public class XD3G40Item
{
    public string CodeCustom { get; set; }
    public DateTime DocDate { get; set; }
    public string DocNumber { get; set; }
    public string GoodNumber { get; set; }
    public decimal? NetWeightQuantity { get; set; }
    public bool IsCalculatable { get; set; }
    public decimal? CustomsCostPrevDT { get; set; }
    public decimal? CustomsCostWriteOff { get; set; }
    public string TnvedCode { get; set; }
    public decimal? NettoPrevDT { get; set; }
    public string Unit { get; set; }
    public decimal QtyWriteOff { get; set; }

    public XD3G40Item()
    {
    }

}
