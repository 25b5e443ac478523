/*
 * Serves the product list and its exports, all over the in-memory Product.All table. Index and
 * Details build a ProductsPage. Excel, Word, Jsonp and Rss all go through FilteredRows, which
 * takes the filters the visitor saved for Products/Index from the static VisitorFilters store and
 * applies them with the default field list. RowsTable renders those rows as one HTML table that
 * both the Excel and Word exports send. Suggest offers every product as a search suggestion and
 * applies no filters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Text;
using System.Web;
using System.Web.Mvc;
using Calabonga.Mvc.Extensions;
using Central.Linq;
using Central.Linq.Mvc;
using Example.Models;

namespace Example.Controllers
{
    /// <summary>
    /// The product list with the visitor's filters; Create, Delete and ChangeOperators are inherited.
    /// </summary>
    public class ProductsController : PreparableController<ProductViewModel>
    {
        /// <summary>
        /// The filters of all visitors, kept for all requests.
        /// </summary>
        private static readonly PreparableFiltersManager VisitorFilters = new PreparableFiltersManager();

        /// <summary>
        /// Every controller instance gets the same static store, so filters a visitor adds in one
        /// request are still there in later requests and in FilteredRows.
        /// </summary>
        public ProductsController()
            : base(VisitorFilters)
        {
        }

        /// <summary>
        /// Supplies the product field list (Id, Name, Price, Added, InStock, Status) that this
        /// controller is built on.
        /// </summary>
        protected override InfoManager InitializeInfoManager()
        {
            return new ProductInfoManager();
        }

        /// <summary>
        /// A null page is passed through unchanged, and the view model then shows the first page,
        /// as the view model test with a null page shows.
        /// </summary>
        public ActionResult Index(int? page)
        {
            ViewBag.Fields = ModelInfoManager.FieldInfos;
            return View(new ProductsPage(Filters, page, Product.All.AsQueryable()));
        }

        /// <summary>
        /// The single row is found by the same filter-and-project path as the list, with one
        /// IsEqualTo filter on Id, so it comes back as a ProductViewModel. Ids in Product.All are
        /// unique, so at most one row matches. An unknown id gives an empty result, SingleOrDefault
        /// returns null, and the action returns 404.
        /// </summary>
        public ActionResult Details(int id)
        {
            var filters = new List<FilterDefinition> { new FilterDefinition("Id", FilterOperator.IsEqualTo, id) };
            var product = new ProductsPage(filters, null, Product.All.AsQueryable()).Items.SingleOrDefault();
            if (product == null)
            {
                return HttpNotFound();
            }

            return View(product);
        }

        /// <summary>
        /// Both branches send the same table; asString only chooses between the string and
        /// StringBuilder overloads of ExcelResult.
        /// </summary>
        public ActionResult Excel(bool asString = false)
        {
            StringBuilder table = RowsTable();
            return asString ? new ExcelResult("products.xls", table.ToString()) : new ExcelResult("products.xls", table);
        }

        /// <summary>
        /// A null or empty encoding uses the overload without an encoding argument.
        /// </summary>
        public ActionResult Word(string encoding)
        {
            string table = RowsTable().ToString();
            return string.IsNullOrEmpty(encoding)
                ? new WordResult("products.doc", "Товары", table)
                : new WordResult("products.doc", "Товары", table, encoding);
        }

        /// <summary>
        /// Only Id, Name and Price of each filtered row are sent. ToArray runs the query before the
        /// result is built.
        /// </summary>
        public ActionResult Jsonp()
        {
            return new JsonpResult(FilteredRows().Select(p => new { p.Id, p.Name, p.Price }).ToArray());
        }

        /// <summary>
        /// The description is the price with two decimals in the invariant culture, so 0.90m
        /// becomes "0.90". The link is made absolute by resolving the Details route against the
        /// request address.
        /// </summary>
        public ActionResult Rss()
        {
            var items = FilteredRows().Select(p => new SyndicationItem(
                p.Name,
                p.Price.ToString("0.00", CultureInfo.InvariantCulture),
                new Uri(Request.Url, Url.Action("Details", new { id = p.Id })))).ToList();
            return new RssResult("Товары", new ReadOnlyCollection<SyndicationItem>(items));
        }

        /// <summary>
        /// Suggestions come from the whole table, not the filtered rows; the cast works because
        /// Product implements ISuggestable.
        /// </summary>
        public ActionResult Suggest(string text)
        {
            return new SuggestResult(Product.All.Cast<ISuggestable>(), text);
        }

        /// <summary>
        /// All rows of the list that the visitor's filters of the Index page let through.
        /// </summary>
        private IEnumerable<ProductViewModel> FilteredRows()
        {
            // The filters are looked up under "Products"/"Index" whatever action is running, so
            // every export matches what the visitor filtered on the list.
            PreparableFilters stored = VisitorFilters.Filters(SetUserName(), "Products", "Index");
            // The store returns null when nothing was saved for that visitor and action, and an
            // empty filter list then lets every row through.
            var filters = new Collection<FilterDefinition>(stored != null ? stored.ActionFilters : new List<FilterDefinition>());
            // The saved filters are joined with And.
            var queryParams = new QueryParams { Fields = ModelInfoManager.DefaultFieldManager, Filters = new FilterManager(LogicalOperator.And, filters) };
            // Unlike Index, no page is taken, so the exports get every filtered row. ToList runs
            // the query once, before RowsTable loops over the result.
            return Product.All.AsQueryable().PrepareQuery<Product, ProductViewModel>(queryParams).ToList();
        }

        private StringBuilder RowsTable()
        {
            // The header cells are in the same order as the cells appended for each row.
            var table = new StringBuilder("<table><tr><th>Номер</th><th>Название</th><th>Цена</th><th>Добавлен</th></tr>");
            foreach (ProductViewModel p in FilteredRows())
            {
                // Name is HTML-encoded because it goes into markup. The price always has two
                // decimals in the invariant culture (1.2m becomes "1.20"), and dates are written
                // year-month-day.
                table.AppendFormat(CultureInfo.InvariantCulture, "<tr><td>{0}</td><td>{1}</td><td>{2:0.00}</td><td>{3:yyyy-MM-dd}</td></tr>", p.Id, HttpUtility.HtmlEncode(p.Name), p.Price, p.Added);
            }

            // With no matching rows, the table holds only the header row.
            return table.Append("</table>");
        }
    }
}
