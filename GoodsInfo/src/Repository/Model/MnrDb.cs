/*
 * One result row of GetMeras. PetaPoco's column mapping skips the properties marked Ignore; they
 * compute display names from the mapped columns. Formatter builds the names for the act and for
 * its child act.
 */
using System;
using PetaPoco;

namespace GoodsInfo.Repository.Model
{
    public class MnrDb
    {
        public Guid CodesID { get; set; }
        public string GroupCode { get; set; }
        public bool isException { get; set; }
        public string CodeComment { get; set; }
        public Guid DocID { get; set; }
        public string Document { get; set; }
        public int DocType { get; set; }
        public string DocComment { get; set; }
        public string DocTypeStr { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool Regime { get; set; }
        public string Regimes { get; set; }
        public Guid ActID { get; set; }
        public string NormAct { get; set; }
        public string ActNomer { get; set; }
        public DateTime ActDate { get; set; }
        public string ActDescr { get; set; }
        public DateTime? ActEndDate { get; set; }
        public string ActUrl { get; set; }
        public Guid? ActCountryID { get; set; }
        public int Dir { get; set; }

        [Ignore]
        public string MeraName
        {
            get { return FormatMeraName(); }

        }

        /// <summary>
        /// Starts from Document when it has non-blank text, then appends a non-blank DocComment.
        /// The separator is ". ", except when the text so far is empty or ends in a period, where a
        /// single space is used. Example: "Licence" and "required" give "Licence. required", and
        /// "Licence." gives the same. A blank Document gives " required" with a leading space.
        /// </summary>
        private string FormatMeraName()
        {
            var str = "";
            if (!string.IsNullOrEmpty(Document)&&Document.Trim()!="")
                str = Document;
            if (DocComment != null && DocComment.Trim().Length > 0)
            {
                if (str.Length > 0 && str[str.Length - 1] != '.')
                    str = str + ". " + DocComment;
                else
                    str = str + " " + DocComment;
            }
            return str;
        }

        [Ignore]
        public string ActName
        {
            get { return Formatter.GetFormatedActName(NormAct, ActNomer, ActDate); }
        }


        public Guid ChildActID { get; set; }
        public string ChildNormAct { get; set; }
        public string ChildActNomer { get; set; }
        public DateTime ChildActDate { get; set; }
        public string ChildActDescr { get; set; }
        public string ChildActUrl { get; set; }

        [Ignore]
        public string ChildActName
        {
            get
            { return  Formatter.GetFormatedActName(ChildNormAct, ChildActNomer, ChildActDate);
            }
        }
    }

    internal static class Formatter
    {
        /// <summary>
        /// Joins the trimmed NormAct, then " №" plus the untrimmed number when it is non-blank. It
        /// adds " от " plus the date as dd.MM.yyyy unless the date is DateTime.MinValue, the value
        /// an unset date holds. Example: " Decree ", "7" and MinValue give "Decree №7".
        /// </summary>
        public static string GetFormatedActName(string NormAct, string ActNomer, DateTime ActDate)
        {
            string name = "";
            if (!string.IsNullOrEmpty(NormAct))
                name = NormAct.Trim();
            if (ActNomer != null && ActNomer.Trim() != "")
                name = name + " №" + ActNomer;
            if (ActDate != DateTime.MinValue)
                name = name + " от " + ActDate.ToString("dd.MM.yyyy");
            return name;
        }
    }

}
