/*
 * Loads non-tariff measure rows for a commodity code and groups them into an ActList. Rows of
 * documents flagged as exceptions are dropped first. The remaining rows go by DocType into four
 * lists, acts merge by ActID, and measures within an act merge by DocID with their code comments
 * collected.
 */
using System;
using System.Collections.Generic;
using GoodsInfo.Domain;
using GoodsInfo.Repository.Model;
using System.Linq;


namespace GoodsInfo.ProductInfo
{
    public class MNRContext
    {
        private string conn;

        public MNRContext(string conn)
        {
            this.conn = conn;
        }

        /// <summary>
        /// Returns null for dates before 1 January 2011 and throws for directions other than Import
        /// or Export. Import becomes code 0 and Export code 1, and only the date part is sent.
        /// </summary>
        public ActList SelectMNR(
             GtdDirectionEnum direction,
           string regimeCode,
           string tnved,
            DateTime date,
            Guid countryWorkID)
        {
            if (date < new DateTime(2011, 1, 1))
            {
                return null;
            }

            if (direction != GtdDirectionEnum.Import && direction != GtdDirectionEnum.Export)
            {
                throw new Exception("Не правильно задано направление. 1 - ИМ, 2 - ЭК.");
            }

            MnrService session = new MnrService(conn);
            int directionCode = (direction == GtdDirectionEnum.Import) ? 0 : 1;
            var result = session.GetMeras(tnved, directionCode, date.Date, countryWorkID,
                        regimeCode);
            // If any row of a document has isException set, every row with that DocID is removed,
            // not just the flagged one.
            List<System.Guid> exceptionList = new List<Guid>();
            exceptionList = result.Where(e => e.isException).Select(e => e.DocID).ToList();

            result.RemoveAll(e => exceptionList.Contains(e.DocID));

            ActList actList = new ActList();
            foreach (var info in result)
            {
                List<ActInfo> targetList = actList.GetTargetList(info.DocType);
                // Acts are added only when absent, so each ActID occurs at most once per list and
                // SingleOrDefault finds zero or one.
                ActInfo actInfo = targetList.SingleOrDefault(e => e.ActID == info.ActID);
                // A later row can supply the child act that an earlier row lacked; once an act has
                // a child, that child is kept.
                if ((actInfo != null) && !actInfo.HasChild)
                {
                    var childAct = MapAct(info);
                    if (childAct.HasChild)
                    {
                        actInfo.AttachChild(childAct.ChildAct);
                    }
                }

                if (actInfo == null)
                {
                    actInfo = MapAct(info);
                    targetList.Add(actInfo);
                }

                // Example: rows (act A, doc 1, comment x), (act A, doc 1, comment y) and (act A,
                // doc 2) give act A two measures, with doc 1 carrying comments x and y.
                MeraInfo info4 = actInfo.Meras.SingleOrDefault(e => e.DocumentID == info.DocID);
                if (info4 == null)
                {
                    info4 = new MeraInfo()
                    {
                        CodeComments = new List<string>(),
                        DocType = info.DocType,
                        DocTypeStr = info.DocTypeStr,
                        DocumentID = info.DocID,
                        MeraName = info.MeraName
                    };
                    if (!string.IsNullOrEmpty(info.CodeComment))
                    {
                        info4.CodeComments.Add(info.CodeComment);
                    }
                    actInfo.Meras.Add(info4);
                }
                else if (info.CodeComment != null)
                {
                    info4.CodeComments.Add(info.CodeComment);
                }
            }
            return actList;
        }

        /// <summary>
        /// Builds an act from one row; ChildAct is set only when ChildActID differs from ActID.
        /// </summary>
        private static ActInfo MapAct(MnrDb info)
        {
            ActInfo actInfo = new ActInfo()
            {
                ActID = info.ActID,
                ActName = info.ActName,
                ActUrl = info.ActUrl,
                ActStartDate = info.ActDate
            };
            if (info.ActID != info.ChildActID)
            {
                actInfo.ChildAct = new ActInfo()
                {
                    ActID = info.ChildActID,
                    ActName = info.ChildActName,
                    ActUrl = info.ChildActUrl,
                    ActStartDate = info.ChildActDate
                };
            }
            return actInfo;
        }
    }
}
