/*
 * Searches TN VED codes by the description text through the service, one page at a time, and
 * builds a flat list in which each code found follows a heading row for its first four characters.
 * Search resets the page and the list, while DoNextResult asks for the next page and appends to
 * the same list. Both go through Read, which posts the text, date, page and portion, then hands
 * each code to AddCode. AddCode fills the code from the tnved10 entry in force on the date and
 * adds a heading row from tnvedTree when none is there yet. Row keys count list positions from 1,
 * and each code points at its heading through ParentKey.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Info;

namespace DALRETRO.AppServices.TnvedInfo.VtoExemptions
{
    /// <summary>
    /// Search of TN VED codes by the description of goods through the TN VED service. The codes
    /// found are shown under their headings of the tree, a portion at a time.
    /// </summary>
    public class TnvedInfoContext
    {
        private const int Portion = 50;
        /// <summary>
        /// A heading is the first four characters of a code, so code 8471300000 goes under heading
        /// 8471.
        /// </summary>
        private const int HeadingLength = 4;

        /// <summary>
        /// Only this tree names heading rows; tnved10 fills in the codes themselves.
        /// </summary>
        private readonly ObservableCollection<TnvedTree> tnvedTree;
        private readonly ObservableCollection<TnvedTree> tnved10;
        private readonly DateTime date;
        private readonly string searchText;
        private int page;

        public TnvedInfoContext(ObservableCollection<TnvedTree> tnvedTree, ObservableCollection<TnvedTree> tnved10, DateTime date, string searchText)
        {
            this.tnvedTree = tnvedTree;
            this.tnved10 = tnved10;
            this.date = date;
            this.searchText = searchText;
            ResultList = new List<TnvedInfoRow>();
            KeyWords = new List<KeyWordItem>();
        }

        public List<TnvedInfoRow> ResultList { get; private set; }

        public int TotalCount { get; private set; }

        public List<KeyWordItem> KeyWords { get; private set; }

        /// <summary>More codes than those read so far were found.</summary>
        public bool IsExistsNext => ResultList.Count(r => !r.IsRef) < TotalCount;

        /// <summary>The result has heading rows.</summary>
        public bool IsGroupExists => ResultList.Any(r => r.IsRef);

        public void Search()
        {
            // A new list rather than Clear, so a list a caller still holds keeps its old rows.
            page = 1;
            ResultList = new List<TnvedInfoRow>();
            Read();
        }

        public void DoNextResult()
        {
            // The list is not reset, so headings from earlier pages are reused for codes of this
            // page.
            page++;
            Read();
        }

        private void Read()
        {
            // A null search text is sent as an empty string, and the date is sent without its
            // time.
            var answer = TnvedApiClient.Post<SearchAnswer>(Urls.ApiTnvedSearchForDalretroUrl, new
            {
                text = searchText ?? string.Empty,
                date = date.ToString("yyyy-MM-dd"),
                page,
                portion = Portion
            });
            // With no answer, the list, count and keywords stay as they were, yet the page number
            // has already moved on.
            if (answer == null)
            {
                return;
            }
            TotalCount = answer.TotalCount;
            if (answer.KeyWords != null)
            {
                // Keywords from an earlier page are kept when this answer brings none.
                KeyWords = answer.KeyWords;
            }
            foreach (TnvedInfoRow found in answer.Codes ?? new List<TnvedInfoRow>())
            {
                AddCode(found);
            }
        }

        /// <summary>
        /// Adds a code found under its heading, adding the heading first when it is not there.
        /// </summary>
        private void AddCode(TnvedInfoRow found)
        {
            string code = (found.Code ?? string.Empty).Trim();
            // Takes only the entry in force on the date: started on or before it, and with no stop
            // date or one on or after it.
            TnvedTree node = tnved10?.FirstOrDefault(t => t.Code == code && t.StartDate <= date && (t.StopDate == null || t.StopDate >= date));
            found.Code = code;
            // The service's own tree name stays when no tnved10 entry matches.
            found.TreeName = node != null ? node.TreeName : found.TreeName;
            if (string.IsNullOrEmpty(found.Name) && node != null)
            {
                found.Name = node.Name;
            }

            // Codes shorter than four characters get no heading and no parent.
            if (code.Length >= HeadingLength)
            {
                string headingCode = code.Substring(0, HeadingLength);
                // The lookup is over the whole list, so codes of one heading across pages share
                // one heading row.
                TnvedInfoRow heading = ResultList.FirstOrDefault(r => r.IsRef && r.Code == headingCode);
                if (heading == null)
                {
                    TnvedTree headingNode = tnvedTree?.FirstOrDefault(t => t.Code == headingCode);
                    // With an empty list, the heading gets key 1 and the code after it gets key 2
                    // with ParentKey 1.
                    heading = new TnvedInfoRow
                    {
                        Key = ResultList.Count + 1,
                        Code = headingCode,
                        Name = headingNode?.Name,
                        TreeName = headingNode?.TreeName,
                        IsRef = true,
                    };
                    ResultList.Add(heading);
                }
                found.ParentKey = heading.Key;
                found.ParentCode = heading.Code;
            }
            found.Key = ResultList.Count + 1;
            ResultList.Add(found);
        }

        private class SearchAnswer
        {
            public int TotalCount { get; set; }

            public List<TnvedInfoRow> Codes { get; set; }

            public List<KeyWordItem> KeyWords { get; set; }
        }
    }
}
