// Stand-in for the paged list library (namespace Calabonga.Mvc.PagedListExt), which no registry
// serves. Written from its callers: PreparableViewModel and the example site's list view.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calabonga.Mvc.PagedListExt
{
    /// <summary>
    /// The rows of one page of a query, with what a view needs to draw links to the other pages.
    /// </summary>
    public class PagedList<T> : List<T>
    {
        public const int DefaultPageSize = 10;

        public PagedList(IQueryable<T> source, int pageIndex, int pageSize)
        {
            PageIndex = pageIndex;
            PageSize = pageSize;
            TotalCount = source.Count();
            AddRange(source.Skip((pageIndex - 1) * pageSize).Take(pageSize));
        }

        /// <summary>
        /// The page shown, starting at 1.
        /// </summary>
        public int PageIndex { get; private set; }

        public int PageSize { get; private set; }

        /// <summary>
        /// The number of rows of all pages.
        /// </summary>
        public int TotalCount { get; private set; }

        public int TotalPages
        {
            get { return (int)Math.Ceiling(TotalCount / (double)PageSize); }
        }
    }

    public static class PagedListExtensions
    {
        /// <summary>
        /// Takes the page with the given index (starting at 1) of the default page size.
        /// </summary>
        public static PagedList<T> ToPagedList<T>(this IQueryable<T> source, int pageIndex)
        {
            return new PagedList<T>(source, pageIndex, PagedList<T>.DefaultPageSize);
        }
    }
}
