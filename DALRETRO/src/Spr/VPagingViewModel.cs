/*
 * Describes pager buttons and computes them. The view model works out the page count and clamps
 * the current page once in its constructor, then builds a fixed Items list. All properties are
 * get-only, so showing another page means building a new view model.
 */
using System;
using System.Collections.Generic;

namespace DALRETRO.Spr
{
    /// <summary>
    /// Кнопка постраничного вывода
    /// </summary>
    public class VPagingItem
    {
        public PagingItemType Type { get; set; }

        /// <summary>
        /// Страница, на которую ведёт кнопка (с 1); у заполнителя — 0
        /// </summary>
        public int Page { get; set; }

        public string Text { get; set; }

        public bool IsCurrent { get; set; }

        /// <summary>
        /// Only the filler and the current page are disabled. The previous and next buttons are
        /// always enabled.
        /// </summary>
        public bool IsEnabled => Type != PagingItemType.FillerPage && !IsCurrent;
    }

    /// <summary>
    /// Страницы постраничного вывода: «назад», первая, соседние с текущей, последняя, «вперёд»;
    /// пропуски между ними — заполнитель «...».
    /// </summary>
    public class VPagingViewModel
    {
        /// <summary>
        /// Сколько соседних страниц показывать с каждой стороны от текущей
        /// </summary>
        private const int NeighbourCount = 2;

        public VPagingViewModel(int pageSize, int totalCount, int currentPage)
        {
            PageSize = pageSize;
            TotalCount = totalCount;
            // Ceiling division: 45 rows at 20 per page give (45 + 19) / 20 = 3 pages. A page size
            // of zero or less, or zero rows, gives 0 pages.
            PageCount = pageSize <= 0 ? 0 : (totalCount + pageSize - 1) / pageSize;
            // Clamps to 1..PageCount and never goes below 1, even with no pages. With 3 pages, 7
            // becomes 3 and 0 becomes 1.
            CurrentPage = Math.Max(1, Math.Min(currentPage, Math.Max(PageCount, 1)));
            Items = CreateItems();
        }

        public int PageSize { get; }

        public int TotalCount { get; }

        public int PageCount { get; }

        public int CurrentPage { get; }

        public List<VPagingItem> Items { get; }

        private List<VPagingItem> CreateItems()
        {
            var items = new List<VPagingItem>();
            // With one page or none, no buttons are produced, not even previous or next.
            if (PageCount <= 1)
                return items;

            if (CurrentPage > 1)
                items.Add(new VPagingItem { Type = PagingItemType.PreviousPage, Page = CurrentPage - 1, Text = "<" });

            int previous = 0;
            for (int page = 1; page <= PageCount; page++)
            {
                // Keeps the first page, the last page and pages within NeighbourCount of the
                // current one. With 10 pages and current page 5, pages 1 and 3 to 7 and 10 are
                // kept.
                if (page != 1 && page != PageCount && Math.Abs(page - CurrentPage) > NeighbourCount)
                    continue;

                // A filler is added only where kept pages are not adjacent. The example gives < 1
                // ... 3 4 5 6 7 ... 10 >, with Page 0 on each filler.
                if (previous != 0 && page - previous > 1)
                    items.Add(new VPagingItem { Type = PagingItemType.FillerPage, Text = "..." });

                items.Add(new VPagingItem { Type = PagingItemType.NumberPage, Page = page, Text = page.ToString(), IsCurrent = page == CurrentPage });
                previous = page;
            }

            if (CurrentPage < PageCount)
                items.Add(new VPagingItem { Type = PagingItemType.NextPage, Page = CurrentPage + 1, Text = ">" });

            return items;
        }
    }
}
