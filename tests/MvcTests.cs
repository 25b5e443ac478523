/*
 * Tests the MVC layer with the test data. They cover field lists from an InfoManager, filters
 * posted as strings and turned into typed values, the per-visitor filter store, including
 * concurrent adds, and the paged view model. The Ids helper runs filters with a field list that
 * covers every property they name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Central.Linq;
using Central.Linq.Mvc;
using Xunit;

namespace Central.Tests
{
    public class MvcTests
    {
        /// <summary>
        /// Three fields, in this order; the first test checks both the order and which Row
        /// properties get filled.
        /// </summary>
        private class RowInfoManager : InfoManager
        {
            protected override void CreateFieldsList(List<FieldInfo> fieldsList)
            {
                fieldsList.Add(new FieldInfo("Id", "Номер", "Id", "Id"));
                fieldsList.Add(new FieldInfo("City", "Город", "City", "City"));
                fieldsList.Add(new FieldInfo("Price", "Цена", "Price", "Price"));
            }
        }

        /// <summary>
        /// Has no fields, and the test expects constructing it to throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private class EmptyInfoManager : InfoManager
        {
            protected override void CreateFieldsList(List<FieldInfo> fieldsList)
            {
            }
        }

        private class RowsPage : PreparableViewModel<Product, Row>
        {
            public RowsPage(IList<FilterDefinition> filters, int? page, IQueryable<Product> items)
                : base(filters, page, items)
            {
            }

            protected override InfoManager InitializeInfoManager()
            {
                return new RowInfoManager();
            }
        }

        [Fact]
        public void InfoManagerSelectsItsFields()
        {
            var manager = new RowInfoManager();
            // The "default" indexer returns the same instance as DefaultFieldManager, not an equal
            // copy.
            Assert.Same(manager.DefaultFieldManager, manager["default"]);
            Assert.Equal(new[] { "Id", "City", "Price" }, manager.FieldInfos.Select(f => f.Name));

            // The first product is pen, but Name stays null in the Row because only Id, City and
            // Price are in the field list.
            var row = Product.All().PrepareQuery<Product, Row>(new QueryParams { Fields = manager.DefaultFieldManager }).First();

            Assert.Equal(new object[] { 1, "Oslo", 2m, null }, new object[] { row.Id, row.City, row.Price, row.Name });
            Assert.Throws<ArgumentOutOfRangeException>(() => new EmptyInfoManager());
        }

        private static FilterDefinition Posted(string name, FilterOperator op, string value)
        {
            return InfoHelper.CreateFieldDefinition<Product>(new FilterParam { Name = name, Operator = op, Value = value });
        }

        /// <summary>
        /// The field list holds every property that the filters in these tests name, and the result
        /// projects onto Product itself so that Id can be read back.
        /// </summary>
        private static int[] Ids(LogicalOperator logicalOperator, params FilterDefinition[] filters)
        {
            var fields = new FieldManager();
            foreach (string name in new[] { "Id", "Qty", "Price", "Weight", "Added", "InStock", "Status" })
            {
                fields.Add(new FieldDefinition(name));
            }

            var par = new QueryParams(new FilterManager(logicalOperator, new Collection<FilterDefinition>(filters)), null) { Fields = fields };
            return Product.All().PrepareQuery<Product, Product>(par).Select(p => p.Id).ToArray();
        }

        [Fact]
        public void PostedFiltersBecomeTypedFilters()
        {
            var param = new FilterParam { Name = "Qty", Operator = FilterOperator.IsGreaterThan, Value = "5" };
            FilterDefinition qty = InfoHelper.CreateFieldDefinition<Product>(param);
            // The text "5" becomes the int 5 because Qty is an int, and the filter keeps the
            // posted Id.
            Assert.Equal(new object[] { "Qty", FilterOperator.IsGreaterThan, 5, param.Id }, new object[] { qty.Name, qty.Operator, qty.Value, qty.Id });

            var added = Posted("Added", FilterOperator.IsLessThan, "2026-02-15");
            var inStock = Posted("InStock", FilterOperator.IsEqualTo, "true");
            // An enum field is posted as "Name|Type". The filter's name drops the type part, and
            // "Closed" is parsed to Status.Closed.
            var status = Posted("Status|" + typeof(Status).AssemblyQualifiedName, FilterOperator.IsEqualTo, "Closed");
            var name = Posted("Name", FilterOperator.Contains, "u");
            Assert.Equal(new DateTime(2026, 2, 15), added.Value);
            Assert.Equal(true, inStock.Value);
            Assert.Equal(new object[] { "Status", Status.Closed }, new object[] { status.Name, status.Value });

            // Or: Qty > 5 matches 1, 3 and 5, and only 2 is Closed, giving the union 1, 2, 3, 5.
            Assert.Equal(new[] { 1, 2, 3, 5 }, Ids(LogicalOperator.Or, qty, status));
            // And: only 1 was added before the cut-off, and it is also in stock (1, 3 and 5 are).
            Assert.Equal(new[] { 1 }, Ids(LogicalOperator.And, added, inStock));
            var price = Posted("Price", FilterOperator.IsGreaterThan, "8");
            var weight = Posted("Weight", FilterOperator.IsGreaterThanOrEqualTo, "2.5");
            Assert.Equal(8m, price.Value);
            // Price > 8 matches 12m (Id 3) and 20m (Id 4); 8m itself is left out.
            Assert.Equal(new[] { 3, 4 }, Ids(LogicalOperator.And, price));
            // Weight >= 2.5 matches 2.5 (Id 2) and 3 (Id 3); the others weigh 1.5 or 0.
            Assert.Equal(new[] { 2, 3 }, Ids(LogicalOperator.And, weight));
            // Parsing happens when the filter is created, so text that is not a decimal fails
            // there, before any query runs.
            Assert.Throws<FormatException>(() => Posted("Price", FilterOperator.IsGreaterThan, "abc"));
            // The value is not written into the predicate; it becomes the placeholder @0.
            Assert.Equal("Name.Contains(@0)", new FilterManager(LogicalOperator.And, new Collection<FilterDefinition> { name }).Predicate.Where);

            // A string field is offered 14 operators, while bool and enum fields get only
            // equality. For "Status|x" the part before the bar picks the property.
            Assert.Equal(14, InfoHelper.ApplicableFilterOperators<Product>("Name").Count);
            Assert.Equal(new[] { "IsEqualTo", "IsNotEqualTo" }, InfoHelper.ApplicableFilterOperators<Product>("InStock"));
            Assert.Equal(new[] { "IsEqualTo", "IsNotEqualTo" }, InfoHelper.ApplicableFilterOperators<Product>("Status|x"));
            Assert.Equal("Not {0}.Contains({1})", InfoHelper.ToString(FilterOperator.DoesNotContain));
        }

        [Fact]
        public void FiltersAreKeptPerVisitorControllerAndAction()
        {
            // Keys ignore case: "ann"/"Products"/"Index" and "ANN"/"products"/"INDEX" end up in
            // the same list, so ann has 2 filters.
            var store = new PreparableFiltersManager();
            var mine = new FilterDefinition("Name", FilterOperator.IsEqualTo, "pen");
            store.Add("ann", "Products", "Index", mine);
            store.Add("ANN", "products", "INDEX", new FilterDefinition("Qty", FilterOperator.IsLessThan, 3));
            store.Add("bob", "Products", "Index", new FilterDefinition("City", FilterOperator.IsEqualTo, "Rome"));

            Assert.Equal(2, store.Filters("ann", "Products", "Index").ActionFilters.Count);
            Assert.Single(store.Filters("bob", "Products", "Index").ActionFilters);
            // An action with nothing saved gives null, not an empty list.
            Assert.Null(store.Filters("ann", "Products", "Details"));

            // Filters are deleted by their Id as a string. The result says whether one was found,
            // so an unknown Guid gives false.
            Assert.True(store.DeleteFilter("ann", "Products", "Index", mine.Id.ToString()));
            Assert.False(store.DeleteFilter("ann", "Products", "Index", Guid.NewGuid().ToString()));
            Assert.Equal("Qty", store.Filters("ann", "Products", "Index").ActionFilters.Single().Name);

            // 2000 concurrent adds spread with i % 20 over 20 visitors should leave exactly 100
            // filters each, so no add may be lost.
            Parallel.For(0, 2000, i => store.Add("visitor" + (i % 20), "Products", "Index", new FilterDefinition("Qty", FilterOperator.IsLessThan, i)));
            Assert.All(Enumerable.Range(0, 20), v => Assert.Equal(100, store.Filters("visitor" + v, "Products", "Index").ActionFilters.Count));
        }

        [Fact]
        public void ViewModelHoldsTheAskedPageOfTheFilteredRows()
        {
            // Prices are i % 5 for i from 1 to 25. Price > 1 keeps the ids ending in 2, 3, 4, 7, 8
            // or 9, which is 15 rows.
            var filters = new List<FilterDefinition> { new FilterDefinition("Price", FilterOperator.IsGreaterThan, 1m) };
            var rows = Enumerable.Range(1, 25).Select(i => new Product { Id = i, City = "Oslo", Price = i % 5 }).AsQueryable();

            // With 10 rows a page, page 2 holds filtered rows 11 to 15: ids 18, 19, 22, 23, 24.
            var page = new RowsPage(filters, 2, rows);
            var first = new RowsPage(filters, null, rows);

            Assert.Equal(new[] { 18, 19, 22, 23, 24 }, page.Items.Select(r => r.Id));
            Assert.Equal(new object[] { 2, 15 }, new object[] { page.Items.PageIndex, page.Items.TotalCount });
            Assert.Equal(new[] { 2, 3, 4, 7, 8, 9, 12, 13, 14, 17 }, first.Items.Select(r => r.Id).Take(10));
            // The view model keeps the caller's filter list itself, not a copy.
            Assert.Same(filters, page.ClientFilters);
        }
    }
}
