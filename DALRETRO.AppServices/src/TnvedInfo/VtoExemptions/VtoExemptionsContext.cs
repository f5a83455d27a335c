using System;
using System.Collections.Generic;
using DALRETRO.Info;

namespace DALRETRO.AppServices.TnvedInfo.VtoExemptions
{
    /// <summary>
    /// Search in the list of exemptions from the WTO obligations through the TN VED service,
    /// a portion of codes at a time.
    /// </summary>
    public class VtoExemptionsContext
    {
        /// <summary>Codes in one portion (page) of the result.</summary>
        public int portionCounter = 50;

        public VtoExemptionsContext()
        {
            ResultList = new List<VtoExemptionsRow>();
            VtoSections = new List<VtoSection>();
        }

        public List<VtoExemptionsRow> ResultList { get; private set; }

        public int TotalCount { get; private set; }

        public List<VtoSection> VtoSections { get; private set; }

        public void GetSections()
        {
            VtoSections = TnvedApiClient.Post<List<VtoSection>>(Urls.ApiTnvedGetSectionsVtoForDalretroUrl, new { }) ?? new List<VtoSection>();
        }

        /// <summary>
        /// Reads the page (from 1) of codes matching the text on the date.
        /// </summary>
        public void Search(string searchText, DateTime date, int page)
        {
            var answer = TnvedApiClient.Post<SearchAnswer>(Urls.ApiTnvedSearchVtoForDalretroUrl, new
            {
                text = searchText ?? string.Empty,
                date = date.ToString("yyyy-MM-dd"),
                page,
                portion = portionCounter
            });
            ResultList = answer?.Codes ?? new List<VtoExemptionsRow>();
            TotalCount = answer?.TotalCount ?? 0;
        }

        private class SearchAnswer
        {
            public int TotalCount { get; set; }

            public List<VtoExemptionsRow> Codes { get; set; }
        }
    }
}
