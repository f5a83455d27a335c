/*
 * Response carrying a list of Revision models, which is null until assigned because it has no
 * initializer.
 */
using Sector.Cloud.Models;

using System.Collections.Generic;


namespace Sector.Cloud.Commands
{
    public class RevisionsResponse : Response
    {
        public List<Revision> Revisions { get; set; }
    }
}
