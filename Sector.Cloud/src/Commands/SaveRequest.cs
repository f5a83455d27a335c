/*
 * Request carrying a Document model together with a string Value and a Comment string.
 */
using Sector.Cloud.Models;



namespace Sector.Cloud.Commands
{
    public class SaveRequest : Request
    {
        public Document Document { get; set; }
        public string Value { get; set; }
        public string Comment { get; set; }

    }
}
