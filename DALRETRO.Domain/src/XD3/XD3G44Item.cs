/*
 * Mutable data holder; the nullable dates stay null when not set, so a missing date differs from a
 * real one.
 */
using System;

namespace DALRETRO.Domain.XD3;

public class XD3G44Item
{
    public string DocumentCode { get; set; }
    public DateTime? DocumentDate { get; set; }
    public string DocumentNum { get; set; }
    public string PriznacDocNum { get; set; }
    public DateTime? TemporaryImportDate { get; set; }

    public XD3G44Item()
    {
    }
}
