/*
 * A page of results sent back for a PageRequest. PageSize and PageIndex record the paging that was
 * used, DataSize holds the overall count and PageData holds the rows.
 */
using System;
using System.Collections.Generic;

namespace MIVOVEX.Entity.ResponseParam
{
    [Serializable]
    public class PageResponse<T> : BaseEntity where T : class
    {
        /// <summary>
        /// The parameter defaults of 10 and 1 match PageRequest. The field initializers run first,
        /// and these arguments then overwrite them.
        /// </summary>
        public PageResponse(int pageSize = 10, int pageIndex = 1)
        {
            this.pageSize = pageSize;
            this.pageIndex = pageIndex;
        }

        /// <summary>
        /// Backing field for PageSize. Its initializer only matters if a constructor that skips the
        /// assignment is added.
        /// </summary>
        private int pageSize = 10;
        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                // Stored as given, with no validation, so zero or negative sizes pass through.
                pageSize = value;
            }
        }

        private int pageIndex = 1;

        public int PageIndex
        {
            get
            {
                return pageIndex;
            }
            set
            {
                // Stored as given, with no check that the index is at least 1.
                pageIndex = value;
            }
        }

        /// <summary>
        /// 总数
        /// </summary>
        public int DataSize { get; set; }

        /// <summary>
        /// 分页数据
        /// </summary>
        public List<T> PageData { get; set; }


    }
}
