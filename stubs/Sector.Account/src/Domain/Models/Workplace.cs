// Stand-in for the workplace model of the maker's Sector.Account licence SDK (written from its callers).
namespace Sector.Account.Domain.Models
{
    /// <summary>
    /// Workplace of a profile; the number comes as text.
    /// </summary>
    public class Workplace
    {
        public string Number { get; set; }
    }
}
