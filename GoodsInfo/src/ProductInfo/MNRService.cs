/*
 * Result types for MNRContext.SelectMNR. An ActList sorts acts into four category lists by
 * document type. Each ActInfo holds its measures and an optional child act, which the report
 * prints after "с изменениями".
 */
namespace GoodsInfo.ProductInfo
{
    using GoodsInfo.Domain;
    using System;
    using System.Collections.Generic;

    public class ActList
    {
        public ActList()
        {
            this.Restrictions = new List<ActInfo>();
            this.Benefits = new List<ActInfo>();
            this.Notes = new List<ActInfo>();
            this.Others = new List<ActInfo>();
        }

        public List<ActInfo> Restrictions { get; set; }

        public List<ActInfo> Benefits { get; set; }

        public List<ActInfo> Notes { get; set; }

        public List<ActInfo> Others { get; set; }

        /// <summary>
        /// Maps 1 to Benefits, 2 to Restrictions, 3 to Notes and 4 to Others. Any other value
        /// throws NotImplementedException, which ends the whole SelectMNR call.
        /// </summary>
        internal List<ActInfo> GetTargetList(int docType)
        {
            switch (docType)
            {
                case 1:
                    return this.Benefits;

                case 2:
                    return this.Restrictions;

                case 3:
                    return this.Notes;

                case 4:
                    return this.Others;
            }
            throw new NotImplementedException(string.Format("Doc type '{0}' is unsupported!", docType));
        }
    }

    public class ActInfo
    {
        public ActInfo()
        {
            this.Meras = new List<MeraInfo>();
        }

        public string ActName { get; set; }

        public List<MeraInfo> Meras { get; set; }

        public Guid ActID { get; set; }

        public string ActUrl { get; set; }

        public DateTime ActStartDate { get; set; }

        public ActInfo ChildAct { get; set; }

        public bool HasChild
        {
            get
            {
                return (this.ChildAct != null);
            }
        }

        /// <summary>
        /// Replaces any existing child; MNRContext calls it only when HasChild is false.
        /// </summary>
        public void AttachChild(ActInfo changesAct)
        {
            this.ChildAct = changesAct;
        }
    }
}
