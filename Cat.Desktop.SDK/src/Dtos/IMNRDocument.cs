/*
 * Get-only contract for a document carrying a required NormActId link, names, and a DocType.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public interface IMNRDocument
    {
        Guid ID { get; }
        Guid NormActId { get; }
        string DocName { get; }
        string ShortName { get; }
        byte? Dir { get; }
        int DocType { get; }
    }
}
