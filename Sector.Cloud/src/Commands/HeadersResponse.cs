/*
 * Response carrying Headers as a plain list of strings rather than typed models.
 */
using System.Collections.Generic;


namespace Sector.Cloud.Commands
{
    public class HeadersResponse : Response
    {
        public List<string> Headers { get; set; }
    }
}
