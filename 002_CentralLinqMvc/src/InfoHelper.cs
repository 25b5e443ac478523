/*
 * Bridges posted filter parameters and view-model reflection. CreateFieldDefinition asks
 * GetFieldType for the property type of the named field, converts the text value to that type and
 * packs it into a FilterDefinition. ApplicableFilterOperators picks the operator names allowed for
 * a type, and ToString maps an operator to a format pattern. A field name may carry a
 * pipe-separated suffix, as in "Kind|Some.Namespace.KindEnum"; the part after the pipe names an
 * enum type.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;


namespace Central.Linq.Mvc
{
    public class InfoHelper
    {
        internal InfoHelper() { }

        public static FilterDefinition CreateFieldDefinition<T>(FilterParam filterParam) where T : IPrepareable
        {
            if (filterParam == null)
            {
                throw new ArgumentNullException("filterParam");
            }
            object value = null;
            // Empty and null values both become null. For a null string, Convert returns false for
            // bool and zero for int, decimal and float.
            var filterParamValue = !string.IsNullOrEmpty(filterParam.Value) ? filterParam.Value.ToString() : null;

            // Only the part before the first pipe names the property. RemoveEmptyEntries skips a
            // leading pipe, so "|Age" still yields "Age".
            Type fieldType = GetFieldType<T>(filterParam.Name.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries)[0]);

            // Each branch is an exact type match against GetFieldType's result. Nullable, long,
            // double and other types fall through to the last branch and keep the raw string.
            if(fieldType == typeof(bool))
            {
                value = System.Convert.ToBoolean(filterParamValue);
            }
            else if (fieldType == typeof(int))
            {
                value = System.Convert.ToInt32(filterParamValue);
            }
            else if (fieldType == typeof(decimal))
            {
                value = Convert.ToDecimal(filterParamValue);
            }
            else if (fieldType == typeof(float))
            {
                value = Convert.ToSingle(filterParamValue);
            }
            else if (fieldType == typeof(DateTime))
            {
                // An empty value gives DateTime's default, midnight of year 1, without calling
                // Convert. Other text is parsed with the current culture.
                value = string.IsNullOrEmpty(filterParamValue) ? new DateTime() : Convert.ToDateTime(filterParamValue);
            }else if(fieldType == typeof(Enum))
            {
                var findFieldParts = filterParam.Name.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
                // The second pipe part must be a type name that Type.GetType can resolve. That
                // name is assembly-qualified unless the enum lives in the calling assembly or
                // mscorlib. Enum.Parse then matches the text against member names or a numeric
                // value, case-sensitively.
                string fieldTypeName = findFieldParts[1];
                Type typeOfEnum = Type.GetType(fieldTypeName);
                value = Enum.Parse(typeOfEnum, filterParamValue);
            }else
            {
                // Strings and unmatched types keep the text as given, with null for an empty
                // value.
                value = filterParamValue;
            }

            // The stored field name drops the pipe suffix, so the filter refers to the plain
            // property name.
            var fieldName = filterParam.Name.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries)[0];
            var opr = filterParam.Operator;

            // Reusing the FilterParam Id keeps the id sent to the client equal to the one
            // DeleteFilter later searches for.
            return new FilterDefinition(filterParam.Id, fieldName, opr, value);

        }
        /// <summary>
        /// Finds the public property of T named by the part before any pipe, with a case-sensitive
        /// match. Primitives, string, decimal and DateTime come back as they are; any other type comes back
        /// as its base type, so an enum gives typeof(Enum).
        /// </summary>
        public static Type GetFieldType<T>(string fieldname) where T : IPrepareable
        {
            // Splitting here as well lets callers such as ApplicableFilterOperators<T> pass the
            // full pipe-joined name.
            string findFieldName = fieldname.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries)[0];

            System.Reflection.PropertyInfo[] properties = typeof(T).GetProperties();

            // GetProperties returns public instance and static properties, including inherited
            // ones. The name match is ordinal, and SingleOrDefault throws
            // InvalidOperationException when more than one property matches.
            PropertyInfo result = properties.SingleOrDefault(x => x.Name.Equals(findFieldName));
            Type findedType = null;
            // Examples: an int property gives int and DateTime gives DateTime, but int? gives
            // System.ValueType and a class-typed property gives its base class, such as object.
            if (result.PropertyType.IsPrimitive || result.PropertyType.Name.Equals("String") ||   result.PropertyType.Equals(typeof(DateTime)) || result.PropertyType.Equals(typeof(decimal)))
            {
                findedType = result.PropertyType;
            }
            else
            {
                findedType = result.PropertyType.BaseType;
            }
            return findedType;
        }

        /// <summary>
        /// Returns operator names as strings that match FilterOperator members and
        /// OperatorsResource keys, since ChangeOperators looks each one up there. Strings get the
        /// text operators plus null checks, equality and ordering; bool and enums get only
        /// equality. Every other type, including a null argument, gets null checks, equality and
        /// ordering.
        /// </summary>
        public static Collection<string> ApplicableFilterOperators(Type dataType)
        {
            Collection<string> collection = new Collection<string>();
            if (dataType == typeof(string))
            {
                collection.Add("Contains");
                collection.Add("DoesNotContain");
                collection.Add("StartsWith");
                collection.Add("DoesNotStartsWith");
                collection.Add("EndsWith");
                collection.Add("DoesNotEndsWith");
                collection.Add("IsNull");
                collection.Add("IsNotNull");
                collection.Add("IsEqualTo");
                collection.Add("IsNotEqualTo");
                collection.Add("IsGreaterThan");
                collection.Add("IsGreaterThanOrEqualTo");
                collection.Add("IsLessThan");
                collection.Add("IsLessThanOrEqualTo");
            }
            else if (dataType == typeof(bool) || dataType == typeof(Enum))
            {
                collection.Add("IsEqualTo");
                collection.Add("IsNotEqualTo");
            }
            else
            {
                collection.Add("IsNull");
                collection.Add("IsNotNull");
                collection.Add("IsEqualTo");
                collection.Add("IsNotEqualTo");
                collection.Add("IsGreaterThan");
                collection.Add("IsGreaterThanOrEqualTo");
                collection.Add("IsLessThan");
                collection.Add("IsLessThanOrEqualTo");
            }
            return collection;
        }

        /// <summary>
        /// The field name goes through GetFieldType first, so an enum field yields only IsEqualTo
        /// and IsNotEqualTo.
        /// </summary>
        public static Collection<string> ApplicableFilterOperators<T>(string fieldname) where T : IPrepareable
        {
            return ApplicableFilterOperators(GetFieldType<T>(fieldname));
        }

        /// <summary>
        /// Returns a composite-format pattern for string.Format, with the field as {0} and the
        /// value as {1}; the null checks use only {0}. An operator not listed gives an empty
        /// string. Example: IsGreaterThanOrEqualTo with Age and 18 formats to Age&gt;=18.
        /// </summary>
        public static string ToString(FilterOperator filterOperator)
        {
            string result = "";
            switch (filterOperator)
            {
                case FilterOperator.Contains:
                    result = "{0}.Contains({1})";
                    break;
                case FilterOperator.DoesNotContain:
                    result = "Not {0}.Contains({1})";
                    break;
                case FilterOperator.StartsWith:
                    result = "{0}.StartsWith({1})";
                    break;
                case FilterOperator.DoesNotStartsWith:
                    result = "Not {0}.StartsWith({1})";
                    break;
                case FilterOperator.EndsWith:
                    result = "{0}.EndsWith({1})";
                    break;
                case FilterOperator.DoesNotEndsWith:
                    result = "Not {0}.EndsWith({1})";
                    break;
                case FilterOperator.IsNull:
                    result = "{0}=null";
                    break;
                case FilterOperator.IsNotNull:
                    result = "{0}<>null";
                    break;
                case FilterOperator.IsEqualTo:
                    result = "{0}={1}";
                    break;
                case FilterOperator.IsNotEqualTo:
                    result = "{0}<>{1}";
                    break;
                case FilterOperator.IsGreaterThan:
                    result = "{0}>{1}";
                    break;
                case FilterOperator.IsGreaterThanOrEqualTo:
                    result = "{0}>={1}";
                    break;
                case FilterOperator.IsLessThan:
                    result = "{0}<{1}";
                    break;
                case FilterOperator.IsLessThanOrEqualTo:
                    result = "{0}<={1}";
                    break;
            }
            return result;
        }
    }
}
