using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Central.Linq
{
    /// <summary>
    /// Describes a predicate which contains the combined filters of a filter manager.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings", Justification = "Not an address")]
    [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Collection required and is used as predicate values.")]
    public class FilterPredicate
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterPredicate"/> class.
        /// </summary>
        public FilterPredicate()
        {
            Values = new Collection<object>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterPredicate"/> class.
        /// </summary>
        /// <param name="where">
        /// The predicate value.
        /// </param>
        /// <param name="values">
        /// The values to combine with the predicate.
        /// </param>
        public FilterPredicate(string where, Collection<object> values)
        {
            Where = where;
            // The caller's collection is kept by reference, and null is allowed until Add creates
            // a list.
            Values = values;
        }

        /// <summary>
        /// Gets or sets the predicate.
        /// </summary>
        public string Where { get; set; }

        /// <summary>
        /// Gets the predicate values.
        /// </summary>
        public Collection<object> Values { get; private set; }

        /// <summary>
        /// Gets the amount of values used in the Predicate.
        /// </summary>
        public int Count
        {
            get 
            { 
                if (Values != null)
                {
                    return Values.Count; 
                }

                return 0;
            }
        }

        /// <summary>
        /// Determines whether this <see cref="FilterPredicate"/> is equal to another instance of a <see cref="FilterPredicate"/>.
        /// </summary>
        /// <param name="obj">
        /// The object to compare for equality.
        /// </param>
        /// <returns>
        /// True if both instances have the same property values.
        /// </returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as FilterPredicate);
        }

        /// <summary>
        /// Determines whether this <see cref="FilterPredicate"/> is equal to another instance of a <see cref="FilterPredicate"/>.
        /// </summary>
        /// <param name="other">
        /// The instance of the other object to compare.
        /// </param>
        /// <returns>
        /// True if both instances have the same property values.
        /// </returns>
        public bool Equals(FilterPredicate other)
        {
            if (other == null)
            {
                return false;
            }

            // Values are compared by their contents in order; an unset Where or Values equals an
            // unset or empty one.
            return string.Equals(other.Where, Where) && other.Count == Count && (Count == 0 || other.Values.SequenceEqual(Values));
        }

        /// <summary>
        /// Gets the hash code of the instance.
        /// </summary>
        /// <returns>
        /// The integer value of the hash code.
        /// </returns>
        public override int GetHashCode()
        {
            return (Where ?? string.Empty).GetHashCode() ^ Count;
        }

        /// <summary>
        /// Adds an object to the filter predicate's values collection.
        /// </summary>
        /// <param name="filterValue">
        /// The object to add to the values collection.
        /// </param>
        public void Add(object filterValue)
        {
            if (Values == null)
            {
                Values = new Collection<object>();
            }

            // Null and repeated values are added too, so each placeholder of the manager has its
            // own value at its own position.
            Values.Add(filterValue);
        }

        /// <summary>
        /// Removes an object from the filter definitions's values collection.
        /// </summary>
        /// <param name="filterValue">
        /// The object to remove from the values collection.
        /// </param>
        public void Remove(object filterValue)
        {
            if (filterValue == null)
            {
                return;
            }

            if (Values != null)
            {
                Values.Remove(filterValue);
            }
        }

        /// <summary>
        /// Removes all items from the values collection.
        /// </summary>
        public void Clear()
        {
            if (Values != null)
            {
                Values.Clear();
            }
        }
    }
}
