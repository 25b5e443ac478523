/*
 * Base MVC controller that keeps per-visitor filters for one view model type. Initialize resolves
 * the visitor key from session, picks the target controller and action from TempData or route
 * data, and loads that visitor's saved filters into Filters. Create turns posted form fields into
 * a FilterDefinition through InfoHelper and stores it in the shared PreparableFiltersManager;
 * Delete removes a filter by id. Both redirect back to the filtered action. ChangeOperators
 * returns the operators allowed for a field, with localized names, as JSON.
 */
using System;
using System.Web.Mvc;
using System.Linq;
using System.Collections.Generic;

namespace Central.Linq.Mvc
{
    public abstract class PreparableController<TViewModel> : Controller
        where TViewModel:IPrepareable
    {
        private const string preparable_username = "preparable_username";

        private InfoManager _infoManager;
        private string _controllerName;
        private string _actionName;
        private string _userName;
        private readonly PreparableFiltersManager _filterManager;
             

        protected abstract InfoManager InitializeInfoManager();
        protected PreparableController(PreparableFiltersManager filterManager)
        {
            _filterManager = filterManager;
            // The abstract call runs during base construction, so a subclass override executes
            // before its own constructor body.
            _infoManager = InitializeInfoManager();
        }

        /// <summary>
        /// Overrides can supply a different user key; whatever this returns replaces _userName. The
        /// default rereads the session entry that Initialize stores.
        /// </summary>
        protected virtual string SetUserName()
        {            
            return _userName = Session[preparable_username].ToString();            
        }

        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            base.Initialize(requestContext);

            if (string.IsNullOrEmpty(_userName))
            {
                // On the first request of a session, the session id becomes the key and is saved
                // in session, so later requests from that session share one set of filters.
                if(Session[preparable_username] == null)
                {
                    _userName = requestContext.HttpContext.Session.SessionID;
                    Session[preparable_username] = _userName;
                }else
                {
                    _userName = Session[preparable_username].ToString();
                }                
            }

            _userName = SetUserName();

            // TempData wins over route data only when both keys are present; it lets a request
            // name the controller and action whose filters are meant.
            if (TempData["queryable_controller"] != null && TempData["queryable_action"] != null)
            {
                _controllerName = TempData["queryable_controller"].ToString();
                _actionName = TempData["queryable_action"].ToString();
            }
            else
            {
                _controllerName = this.ControllerContext.RouteData.Values["controller"].ToString();
                _actionName = this.ControllerContext.RouteData.Values["action"].ToString();
            }

            // A null result means nothing is saved yet. The fresh empty list is not registered
            // with the manager.
            var appliedPreparableFilters = _filterManager.Filters(_userName, _controllerName, _actionName);
            
            if(appliedPreparableFilters != null)
            {
                // Filters now refers to the manager's own list, so changing it changes the stored
                // filters.
                this.Filters = appliedPreparableFilters.ActionFilters;
            }else
            {
                this.Filters = new List<FilterDefinition>();
            }


        }

        public InfoManager ModelInfoManager
        {
            get
            {
                return _infoManager;
            }
            private set
            {
                _infoManager = value;
            }
        }

        public IList<FilterDefinition> Filters { get; set; }

        [HttpPost]
        public ActionResult Create(FormCollection model, string queryable_action, string queryable_controller)
        {

            // MVC treats a null ActionResult as an empty result, so missing target names end the
            // request with nothing rendered.
            if (string.IsNullOrEmpty(queryable_action) || string.IsNullOrEmpty(queryable_controller))
            {
                return null;
            }

            ViewBag.Fields = _infoManager.FieldInfos;


            _controllerName = queryable_controller;
            _actionName = queryable_action;

            FilterParam filter = new FilterParam();
            filter.Name = model["ClientFilters.Name"].ToString();
            filter.DisplayName = model["ClientFilters.DisplayName"].ToString();
            // The operator text must name a FilterOperator member, or Enum.Parse throws.
            filter.Operator = (FilterOperator)System.Enum.Parse(typeof(FilterOperator), model["ClientFilters.Operator"].ToString());
            filter.Value = (!string.IsNullOrEmpty(model["ClientFilters.Value"].ToString())) ? model["ClientFilters.Value"].ToString() : null;

            FilterDefinition definition = InfoHelper.CreateFieldDefinition<TViewModel>(filter);

            // Appends to the visitor's existing list for that controller and action, or creates
            // that list.
            _filterManager.Add(_userName, _controllerName, _actionName, definition);

            return RedirectToAction(_actionName, _controllerName);
        }


        [HttpPost]
        public ActionResult Delete(string id, string queryable_action, string queryable_controller)
        {
            var _id = Guid.Parse(id);

            // A value that is not a Guid throws FormatException in Guid.Parse above before
            // anything is removed. A filter that is not found is ignored, because the boolean
            // result is discarded.
            _filterManager.DeleteFilter(_userName, queryable_controller, queryable_action, id);
            return RedirectToAction(queryable_action, queryable_controller);
        }

        public JsonResult ChangeOperators(string fieldName)
        {
            var result = InfoHelper.ApplicableFilterOperators<TViewModel>(fieldName);

            // Each operator name doubles as its OperatorsResource key, looked up with the current
            // UI culture.
            var items = from x in result
                        select new { Name = x, DisplayName = OperatorsResource.ResourceManager.GetString(x).ToString() };

            // AllowGet lets the page fetch this with GET, which MVC otherwise refuses for JSON
            // results.
            return Json(items.ToArray(), JsonRequestBehavior.AllowGet);
        }
    }
}
