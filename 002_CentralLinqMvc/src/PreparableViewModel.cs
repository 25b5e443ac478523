/*
 * Base view model that turns a query of TModel into one page of TViewModel items, narrowed by the
 * visitor's filters. The constructor that takes items runs the selection at once: it takes the
 * default FieldManager from the subclass's InfoManager, joins the client filters with And, runs
 * PrepareQuery and pages the result. ClientFilters exposes the same filter list to the view.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.ObjectModel;
using Calabonga.Mvc.PagedListExt;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Central.Linq.Mvc
{
    /// <summary>
    /// Application model
    /// </summary>
    public abstract class PreparableViewModel<TModel, TViewModel> : IPreparableViewModel
    {        
        private InfoManager _manager;
        private readonly QueryParams _queryParams;
        private readonly IList<FilterDefinition> _clientFilters;

        protected abstract InfoManager InitializeInfoManager();

        protected PreparableViewModel(IList<FilterDefinition> filters)            
        {
            if (filters == null)
            {
                throw new ArgumentNullException("filters", "Список фильтров пустой!");
            }
            _queryParams = new QueryParams();
            _clientFilters = filters;
            // The abstract call runs during base construction, before the subclass constructor
            // body.
            _manager = InitializeInfoManager();
        }

        protected PreparableViewModel(IList<FilterDefinition> filters, int? pageindex, IQueryable<TModel> items):
            this(filters)            
        {


            _clientFilters = filters;
            this._makeSelection(pageindex, items);
        }

        public PagedList<TViewModel> Items { get; private set; }
        [UIHint("ClientFilters")]
        public IList<FilterDefinition> ClientFilters
        {
            get
            {
                return _clientFilters;
            }
        }

        private void _makeSelection(int? pageindex, IQueryable<TModel> items)
        {
            if (_manager == null)
            {
                throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture,  "Не задан менеджер свойств для сущности \"{0}\" в ViewModel \"{1}\"", typeof(TModel).ToString(), typeof(TViewModel).ToString()));
            }

            _queryParams.Fields = _manager.DefaultFieldManager;
            // And means each filter narrows the result further. The Collection wraps the caller's
            // list instead of copying it.
            _queryParams.Filters = new FilterManager(LogicalOperator.And, new Collection<FilterDefinition>(_clientFilters));            

            var query = items.AsQueryable().PrepareQuery<TModel, TViewModel>(_queryParams);
            
            // A null page index means the first page; page numbers start at 1.
            this.Items = query.ToPagedList(pageindex ?? 1);
        }
    }

    public interface IPreparableViewModel
    {
        IList<FilterDefinition> ClientFilters { get;  }
    }
}
