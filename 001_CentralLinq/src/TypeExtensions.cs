/*
 * Tells a filter or grouping builder which filter operators and aggregate totals fit a property's
 * type. Both methods test the type in order: string, then bool, then any other value type.
 * Reference types other than string get no filter operators and only None as a total. Each call
 * returns a new array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Central.Linq
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Nullable types are not unwrapped here, so bool? gets the eight value-type operators
        /// rather than the two for bool.
        /// </summary>
        public static IEnumerable<FilterOperator> ApplicableFilterOperators(this Type type)
        {
            // A null type yields an empty list rather than throwing.
            if (type == null)
                return new FilterOperator[] { };
            
            if (type == typeof(String))
            {
                return new FilterOperator[] {
                                    FilterOperator.Contains,
                                    FilterOperator.DoesNotContain,
                                    FilterOperator.StartsWith,
                                    FilterOperator.DoesNotStartsWith,
                                    FilterOperator.EndsWith,
                                    FilterOperator.DoesNotEndsWith,
                                    FilterOperator.IsNull,
                                    FilterOperator.IsNotNull,
                                    FilterOperator.IsEqualTo,
                                    FilterOperator.IsNotEqualTo,
                                    FilterOperator.IsGreaterThan,
                                    FilterOperator.IsGreaterThanOrEqualTo,
                                    FilterOperator.IsLessThan,
                                    FilterOperator.IsLessThanOrEqualTo
                                };
            }

            if (type == typeof(Boolean))
            {
                return new FilterOperator[] {
                                    FilterOperator.IsEqualTo,
                                    FilterOperator.IsNotEqualTo
                                };
            }

            // Numbers, DateTime, enums, structs and nullable value types all get this list.
            if (type.IsValueType)
            {
                return new FilterOperator[] {
                                    FilterOperator.IsNull,
                                    FilterOperator.IsNotNull,
                                    FilterOperator.IsEqualTo,
                                    FilterOperator.IsNotEqualTo,
                                    FilterOperator.IsGreaterThan,
                                    FilterOperator.IsGreaterThanOrEqualTo,
                                    FilterOperator.IsLessThan,
                                    FilterOperator.IsLessThanOrEqualTo
                                };
            }

            // Reference types other than string, such as classes and arrays, allow no filtering.
            return new FilterOperator[] {};
        }

        public static IEnumerable<AggregateFunction> ApplicableAggregateFunctions(this Type type)
        {
            // None is offered on every path, including for a null type, so a selector always has a
            // no-total choice.
            if (type == null)
                return new AggregateFunction[] { AggregateFunction.None };

            // A nullable column offers the totals of its underlying type.
            type = Nullable.GetUnderlyingType(type) ?? type;

            // Strings, dates and durations can be compared but not summed or averaged, so only Min
            // and Max are added. A DateTime? column reaches this branch after unwrapping.
            if (type == typeof(string) || type == typeof(DateTime) || type == typeof(TimeSpan))
            {
                return new AggregateFunction[]
                {
                    AggregateFunction.None,                    
                    AggregateFunction.Min,
                    AggregateFunction.Max,
                };
            }

            if (type == typeof(bool))
                return new AggregateFunction[] { AggregateFunction.None };

            // Enums and other structs also land here and get Sum and Average; int? unwraps to int
            // and gets all five.
            if (type.IsValueType)
            {
                return new AggregateFunction[]
                {
                    AggregateFunction.None,
                    AggregateFunction.Min,
                    AggregateFunction.Max,
                    AggregateFunction.Sum,
                    AggregateFunction.Average
                };
            }
            else
                return new AggregateFunction[] { AggregateFunction.None };
        }        
    }
}
