/*
 * In-memory store of filters per visitor, controller and action. Each PreparableFilters entry owns
 * a mutable list of FilterDefinition, which callers receive by reference. The single-filter Add
 * finds or creates the entry for a key, and DeleteFilter removes a filter by its Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Central.Linq.Mvc
{
    /// <summary>
    /// Holds every visitor's filters in a list locked for each call, keyed by visitor, controller
    /// and action, all compared without regard to case.
    /// </summary>
    public sealed class PreparableFiltersManager
    {
        /// <summary>
        /// Also serves as the lock object. C# locks are reentrant, so Add and DeleteFilter can call
        /// Filters while already holding this lock.
        /// </summary>
        private IList<PreparableFilters> _items = null;
        public PreparableFiltersManager()
        {
            _items = new List<PreparableFilters>();
        }

        public void Add(PreparableFilters filters)
        {
            lock (_items)
            {
                _items.Add(filters);
            }
        }

        public void Add(string userName, string controllerName, string actionName, IList<FilterDefinition> filters)
        {
            lock (_items)
            {
                // The caller's list becomes the entry's list as is, so later changes the caller
                // makes show through.
                _items.Add(new PreparableFilters(userName, controllerName, actionName, filters));
            }
        }

        public void Add(string userName, string controllerName, string actionName, FilterDefinition filter)
        {
            lock (_items)
            {
                // Doing the lookup and the insert under one lock stops two concurrent first posts
                // for the same key from creating two entries.
                var itemFilters = Filters(userName, controllerName, actionName);

                if (itemFilters != null)
                {
                    itemFilters.ActionFilters.Add(filter);
                }else
                {
                    var newInstanceFilters = new PreparableFilters(userName, controllerName, actionName);
                    newInstanceFilters.ActionFilters.Add(filter);
                    _items.Add(newInstanceFilters);
                }
            }
        }

        public PreparableFilters Filters(string userName, string controllerName, string actionName)
        {
            lock (_items)
            {
                // Example: ("Abc", "Orders", "Index") finds an entry stored as ("abc", "orders",
                // "INDEX"). The result is null when nothing matches.
                var item = _items.SingleOrDefault(x => x.UserName.Equals(userName, StringComparison.InvariantCultureIgnoreCase) && x.ActionName.Equals(actionName, StringComparison.InvariantCultureIgnoreCase) && x.ControllerName.Equals(controllerName, StringComparison.InvariantCultureIgnoreCase));
                return item;
            }
        }

        public bool DeleteFilter(string userName, string controllerName, string actionName, string id)
        {
            // Parsing happens before locking, so a malformed id throws FormatException without
            // touching the store.
            var _id = Guid.Parse(id);
            lock (_items)
            {
                var itemFilters = Filters(userName, controllerName, actionName);
                if (itemFilters == null)
                {
                    return false;
                }
                // Returns true only when a filter with this Id was found and removed; a missing
                // entry or id gives false.
                var filter = itemFilters.ActionFilters.SingleOrDefault(x => x.Id.Equals(_id));
                if (filter != null)
                {
                    itemFilters.ActionFilters.Remove(filter);
                    return true;
                }
                return false;
            }

        }
    }

    /// <summary>
    /// One visitor's filters for one controller action. ActionFilters starts as an empty list,
    /// except in the four-argument constructor, which takes the caller's list as is.
    /// </summary>
    public sealed class PreparableFilters
    {
        public PreparableFilters()
        {
            this.ActionFilters = new List<FilterDefinition>();
        }

        public PreparableFilters(string userName, string controllerName, string actionName):
            this()
        {
            ActionName = actionName;
            ControllerName = controllerName;
            UserName = userName;
        }

        public PreparableFilters(string userName, string controllerName, string actionName, IList<FilterDefinition> filters)
        {
            ActionName = actionName;
            ControllerName = controllerName;
            UserName = userName;
            ActionFilters = filters;
        }

        public IList<FilterDefinition> ActionFilters { get; set; }

        public string ControllerName { get; set; }

        public string ActionName { get; set; }

        public string UserName { get; set; }
    }
}
