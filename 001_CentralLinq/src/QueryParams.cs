/*
 * Carries one query's filters, sorters, groups and field list into PrepareQuery.
 */
namespace Central.Linq
{
    public class QueryParams
    {
        public QueryParams()
        {
        }

        public QueryParams(FilterManager filters, SortManager sorters)
        {
            Filters = filters;
            Sorters = sorters;
        }

        public QueryParams(FilterManager filters, SortManager sorters, GroupManager groups)
        {
            Filters = filters;
            Sorters = sorters;
            Groups = groups;
        }

        private FilterManager filters;
        /// <summary>
        /// The getter creates and keeps an empty manager on first read, so it never returns null,
        /// even after null was assigned. The same holds for Sorters and Groups.
        /// </summary>
        public FilterManager Filters
        {
            get 
            {
                if (filters == null)
                    filters = new FilterManager();

                return filters; 
            }
            set 
            {
                filters = value;
            }
        }

        private SortManager sorters;
        public SortManager Sorters
        {
            get
            {
                if (sorters == null)
                    sorters = new SortManager();

                return sorters;
            }
            set
            {
                sorters = value;
            }
        }

        private GroupManager groups;
        public GroupManager Groups
        {
            get
            {
                if (groups == null)
                    groups = new GroupManager();

                return groups;
            }
            set
            {
                groups = value;
            }
        }

        /// <summary>
        /// Fields has no default. While it is null, the untyped PrepareQuery skips projection and
        /// the typed one projects TResult's scalar properties.
        /// </summary>
        public FieldManager Fields
        {
            get;
            set;
        }                
    }
}
