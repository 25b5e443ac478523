/*
 * Tests PrepareQuery on the test data. They cover And/Or filters with nested child managers and
 * renumbered placeholders, and field lists that pick, rename or compute values, with duplicates
 * dropped. They also cover the operators and aggregates offered per type, grouping with a main
 * aggregate, and equality of managers whose definitions come in a different order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Central.Linq;
using Xunit;

namespace Central.Tests
{
    public class QueryTests
    {
        /// <summary>
        /// Projects onto Row and returns the ids in result order.
        /// </summary>
        private static int[] Ids(QueryParams par)
        {
            return Product.All().PrepareQuery<Product, Row>(par).Select(r => r.Id).ToArray();
        }

        [Fact]
        public void FiltersWithAndSelectNamedFieldsAndSort()
        {
            // Qty > 2 keeps 1, 2, 3 and 5, and every one of their names contains "p" (pen, cup,
            // map, lamp). Sorting by Price descending (12, 8, 4, 2) gives 3, 2, 5, 1.
            var filters = new FilterManager(LogicalOperator.And);
            filters.Add(new FilterDefinition("Qty", FilterOperator.IsGreaterThan, 2));
            filters.Add(new FilterDefinition("Name", FilterOperator.Contains, "p"));
            var fields = new FieldManager();
            fields.Add(new FieldDefinition("Id"));
            fields.Add(new FieldDefinition("Name"));
            // Expression and alias are both "Price", so the value lands in Row.Price.
            fields.Add(new FieldDefinition("Price", "Price"));
            fields.Add(new FieldDefinition("Qty"));
            var sorters = new SortManager();
            sorters.Add(new SortDefinition("Price") { Value = Sort.Descending });

            var rows = Product.All().PrepareQuery<Product, Row>(new QueryParams(filters, sorters) { Fields = fields }).ToList();

            Assert.Equal(new[] { 3, 2, 5, 1 }, rows.Select(r => r.Id));
            Assert.Equal(new[] { "map", "cup", "lamp", "pen" }, rows.Select(r => r.Name));
            // City is not in the field list, so the projection leaves it null.
            Assert.All(rows, r => Assert.Null(r.City));
        }

        [Fact]
        public void OrWithChildWhosePredicatePlaceholdersAreShifted()
        {
            var root = new FilterManager(LogicalOperator.Or);
            root.Add(new FilterDefinition("Name", FilterOperator.IsEqualTo, "pen"));
            var child = new FilterManager(LogicalOperator.And);
            // The child's own predicate uses @0. When it is nested, that becomes @1 and the
            // child's filter gets @2, after the parent's @0.
            child.PredicateDefinition = new FilterPredicate("Price > @0", new Collection<object> { 10m });
            child.Add(new FilterDefinition("Qty", FilterOperator.IsLessThan, 5));
            root.AddChild(child);

            Assert.Equal("Name=@0 Or (Price > @1 And (Qty<@2))", root.Predicate.Where);
            // Name = pen matches 1. Price > 10 with Qty < 5 matches only 4, since 3 has Qty 9.
            Assert.Equal(new[] { 1, 4 }, Ids(new QueryParams(root, null)));
        }

        [Fact]
        public void UntypedQueryFiltersOnAnExpressionField()
        {
            var fields = new FieldManager();
            fields.Add(new FieldDefinition("Id"));
            // The second "Id" is a duplicate and is dropped; 760 counts four definitions: Id,
            // Twice, Fee, More.
            fields.Add(new FieldDefinition("Id"));
            // The filter below uses the alias Twice. Price * 2 is 24 for Id 3 and 40 for Id 4, the
            // only values over 20.
            fields.Add(new FieldDefinition("Price * 2", "Twice"));
            var fee = new FieldDefinition("Price + @0", "Fee");
            fee.Add(1m);
            // Each value added fills the next placeholder, so More is Qty + 200: 209 for Id 3 and
            // 202 for Id 4.
            var more = new FieldDefinition("Qty + @0 + @1", "More");
            more.Add(100);
            more.Add(100);
            fields.Add(fee);
            fields.Add(more);
            var filters = new FilterManager();
            filters.Add(new FilterDefinition("Twice", FilterOperator.IsGreaterThan, 20m));

            // The untyped overload returns objects of a generated type, so the test reads the
            // values by reflection.
            var rows = Product.All().PrepareQuery(new QueryParams(filters, null) { Fields = fields }).Cast<object>().ToList();

            Assert.Equal(new[] { 24m, 40m }, rows.Select(r => (decimal)r.GetType().GetProperty("Twice").GetValue(r)));
            Assert.Equal(new[] { 209, 202 }, rows.Select(r => (int)r.GetType().GetProperty("More").GetValue(r)));
            Assert.Equal(4, fields.FieldDefinitions.Count());
            // A manager with the same definitions in reverse order is equal and hashes the same,
            // so the set holds one item.
            Assert.Single(new HashSet<FieldManager> { fields, new FieldManager(new Collection<FieldDefinition>(fields.FieldDefinitions.Reverse().ToList())) });
        }

        [Fact]
        public void OffersOperatorsAndTotalsByType()
        {
            // Strings are offered 14 operators and bools only equality. Ints are offered no
            // Contains, and a class like Row is offered none.
            Assert.Equal(14, typeof(string).ApplicableFilterOperators().Count());
            Assert.Equal(new[] { FilterOperator.IsEqualTo, FilterOperator.IsNotEqualTo }, typeof(bool).ApplicableFilterOperators());
            Assert.DoesNotContain(FilterOperator.Contains, typeof(int).ApplicableFilterOperators());
            Assert.Empty(typeof(Row).ApplicableFilterOperators());
            // Strings can take Min and Max but not Sum. Bools and Row get only None.
            Assert.Equal(new[] { AggregateFunction.None, AggregateFunction.Min, AggregateFunction.Max }, typeof(string).ApplicableAggregateFunctions());
            Assert.Contains(AggregateFunction.Sum, typeof(decimal).ApplicableAggregateFunctions());
            Assert.Equal(new[] { AggregateFunction.None }, typeof(bool).ApplicableAggregateFunctions());
            Assert.Equal(new[] { AggregateFunction.None }, typeof(Row).ApplicableAggregateFunctions());
        }

        [Fact]
        public void GroupsWithTheMainTotalAndSortsByGroupFields()
        {
            var sum = new AggregateFunctionDefinition(AggregateFunction.Sum, true);
            var max = new AggregateFunctionDefinition(AggregateFunction.Max, false);
            var groups = new GroupManager();
            groups.Add("City");
            // Max is listed before Sum, but Sum has IsMain set and is the one applied.
            groups.AddAggregateField(new AggregateFieldDefinition("Price", max, sum));
            var sorters = new SortManager();
            sorters.Add(new SortDefinition("Name") { Value = Sort.Descending });
            var par = new QueryParams(null, sorters, groups);

            var rows = Product.All().PrepareQuery<Product, Row>(par).ToList();

            // Grouped by City: Oslo sums 2 + 8 + 4 = 14 and Rome sums 12 + 20 = 32.
            Assert.Equal(new[] { "Oslo", "Rome" }, rows.Select(r => r.City));
            Assert.Equal(new[] { 14m, 32m }, rows.Select(r => r.Price));
            // The Name sort is replaced by an ascending sort on the group field.
            Assert.Equal("City Ascending", par.Sorters.Predicate);

            // The definitions are held by reference, so switching IsMain changes the next query:
            // Max gives 8 for Oslo and 20 for Rome.
            sum.IsMain = false;
            max.IsMain = true;
            Assert.Equal(new[] { 8m, 20m }, Product.All().PrepareQuery<Product, Row>(par).Select(r => r.Price));
        }

        [Fact]
        public void EveryPlaceholderGetsItsOwnValueWhenValuesRepeatOrAreNull()
        {
            var repeated = new FilterManager();
            // IsNotNull drops 4. Contains "p" keeps 1, 2, 3 and 5, and the does-not-start-with
            // filter drops pen, leaving 2, 3, 5. Each filter on the same field gets its own
            // placeholder.
            repeated.Add(new FilterDefinition("Name", FilterOperator.IsNotNull, null));
            repeated.Add(new FilterDefinition("Name", FilterOperator.Contains, "p"));
            repeated.Add(new FilterDefinition("Name", FilterOperator.DoesNotStartsWith, "p"));
            Assert.Equal(new[] { 2, 3, 5 }, Ids(new QueryParams(repeated, null)));

            var none = new FilterManager();
            // An IsEqualTo filter with a null value matches only the row with a null Name, Id 4.
            none.Add(new FilterDefinition("Name", FilterOperator.IsEqualTo, null));
            Assert.Equal(new[] { 4 }, Ids(new QueryParams(none, null)));

            var parent = new FilterManager();
            parent.Add(new FilterDefinition("City", FilterOperator.IsEqualTo, "Oslo"));
            var child = new FilterManager(LogicalOperator.Or);
            // "Oslo" appears in both parent and child, and each gets its own placeholder. Every
            // Oslo row passes the child, so the result is 1, 2, 5.
            child.Add(new FilterDefinition("City", FilterOperator.IsEqualTo, "Oslo"));
            child.Add(new FilterDefinition("Qty", FilterOperator.IsGreaterThan, 5));
            parent.AddChild(child);
            Assert.Equal(new[] { 1, 2, 5 }, Ids(new QueryParams(parent, null)));
        }

        [Fact]
        public void NestedAndGroupsUnderOrCompareWithoutOrder()
        {
            var root = new FilterManager(LogicalOperator.Or);
            // The first child matches 2 and 4 (price over 5, Qty under 7) and the second matches 1
            // and 3, so together they give 1 to 4.
            root.AddChild(Child(new FilterDefinition("Price", FilterOperator.IsGreaterThan, 5m), new FilterDefinition("Qty", FilterOperator.IsLessThan, 7)));
            root.AddChild(Child(new FilterDefinition("Price", FilterOperator.IsLessThan, 15m), new FilterDefinition("Qty", FilterOperator.IsGreaterThan, 8)));
            root.AddChild(Child(new FilterDefinition("Qty", FilterOperator.IsGreaterThan, 8), new FilterDefinition("Price", FilterOperator.IsLessThan, 15m)));

            // The third child holds the second child's filters in the other order. It counts as
            // equal and is dropped, leaving two children.
            Assert.Equal(2, root.Count);
            Assert.Equal(new[] { 1, 2, 3, 4 }, Ids(new QueryParams(root, null)));

            var first = Child(new FilterDefinition("Qty", FilterOperator.IsGreaterThan, 8));
            var second = Child(new FilterDefinition("Qty", FilterOperator.IsGreaterThan, 8));
            Assert.Single(new HashSet<FilterManager> { first, second });
            // Two managers with equal filters stay equal after each is given an empty predicate
            // definition.
            first.PredicateDefinition = new FilterPredicate();
            second.PredicateDefinition = new FilterPredicate();
            Assert.Single(new HashSet<FilterManager> { first, second });
        }

        /// <summary>
        /// Wraps the filters in an And manager, to be used as a child.
        /// </summary>
        private static FilterManager Child(params FilterDefinition[] filters)
        {
            var manager = new FilterManager(LogicalOperator.And);
            foreach (var filter in filters)
            {
                manager.Add(filter);
            }

            return manager;
        }
    }
}
