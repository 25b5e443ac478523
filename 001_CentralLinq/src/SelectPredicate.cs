using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Central.Linq
{
    /// <summary>
    /// Describes a select predicate.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Collection required and is used in predicate generation.")]
    public class SelectPredicate
    {
        /// <summary>
        /// The values for the select.
        /// </summary>
        private Collection<object> values;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectPredicate"/> class.
        /// </summary>
        public SelectPredicate()
        {
            values = new Collection<object>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectPredicate"/> class.
        /// </summary>
        /// <param name="select">
        /// The predicate.
        /// </param>
        /// <param name="valueCollection">
        /// The values to use with the predicate.
        /// </param>
        public SelectPredicate(string select, Collection<object> valueCollection)
        {
            Select = select;
            // The collection is stored by reference, so the caller and this predicate share it;
            // passing null makes Count report zero.
            values = valueCollection;
        }

        /// <summary>
        /// Gets or sets the predicate.
        /// </summary>
        public string Select { get; set; }

        /// <summary>
        /// Gets the values to use with the predicate.
        /// </summary>
        public Collection<object> Values
        {
            // Values has no setter, so the collection can only be supplied through the
            // constructor.
            get { return values; } 
        }

        /// <summary>
        /// Gets the amount of values used in the Predicate.
        /// </summary>
        public int Count
        {
            get
            {
                // A null collection is reported as zero values, so callers can add Count to a
                // running index without checking for null.
                if (Values != null)
                {
                    return Values.Count;
                }

                return 0;                
            }
        }

        /// <summary>
        /// Determines whether this <see cref="SelectPredicate"/> is equal to another instance of a <see cref="SelectPredicate"/>.
        /// </summary>
        /// <param name="obj">
        /// The object to compare for equality.
        /// </param>
        /// <returns>
        /// True if both instances have the same property values.
        /// </returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as SelectPredicate);
        }

        /// <summary>
        /// Determines whether this <see cref="SelectPredicate"/> is equal to another instance of a <see cref="SelectPredicate"/>.
        /// </summary>
        /// <param name="other">
        /// The instance of the other object to compare.
        /// </param>
        /// <returns>
        /// True if both instances have the same property values.
        /// </returns>
        public bool Equals(SelectPredicate other)
        {
            if (other == null)
            {
                return false;
            }

            // Values are compared by their contents in order; an unset Select or Values equals an
            // unset or empty one.
            return string.Equals(other.Select, Select) && other.Count == Count && (Count == 0 || other.Values.SequenceEqual(Values));
        }

        /// <summary>
        /// Gets the hash code of the instance.
        /// </summary>
        /// <returns>
        /// The integer value of the hash code.
        /// </returns>
        public override int GetHashCode()
        {
            return (Select ?? string.Empty).GetHashCode() ^ Count;
        }
    }
}
