/*
 * Generic paged query: a filter object of type T with page settings that default to page 1 and 10
 * rows.
 */
using System;

namespace MIVOVEX.Entity.RequestParam
{
    [Serializable]
    public class PageRequest<T> where T : class
    {
        public int PageIndex { get; set; } = 1;

        public int PageSize { get; set; } = 10;

        public T QueryFilter { get; set; }

    }
}
