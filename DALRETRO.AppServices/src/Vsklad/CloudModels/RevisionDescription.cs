/*
 * Holds one version of a warehouse document in the cloud, filled either property by property or
 * copied from a cloud Revision.
 */
using System;
using Sector.Cloud.Models;

namespace DALRETRO.AppServices.Vsklad.CloudModels
{
    /// <summary>
    /// A version of a warehouse document in the cloud.
    /// </summary>
    public class RevisionDescription
    {
        public RevisionDescription()
        {
        }

        /// <summary>
        /// Copies the cloud revision's fields one to one. A null revision throws, because it is
        /// dereferenced at once.
        /// </summary>
        public RevisionDescription(Revision revision)
        {
            ID = revision.Id;
            RevisionDate = revision.EventDate;
            Num = revision.Version;
            WorkPlace = revision.WorkPlace;
            RevisionComment = revision.Comment;
            IsActual = revision.IsActual;
        }

        public Guid ID { get; set; }

        public DateTime RevisionDate { get; set; }

        public int Num { get; set; }

        public int WorkPlace { get; set; }

        public string RevisionComment { get; set; }

        public bool IsActual { get; set; }
    }
}
