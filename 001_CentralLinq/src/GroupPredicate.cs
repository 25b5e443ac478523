using System.Diagnostics.CodeAnalysis;

namespace Central.Linq
{
    /// <summary>
    /// Described a predicate for grouping fields.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings", Justification = "Not an address")]
    [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Collection required and is used as predicate values.")]
    public class GroupPredicate
    {
        /// <summary>
        /// Gets or sets the predicate property of the group operation.
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// Gets or sets the predicate property of the select operation.
        /// </summary>
        public string Select { get; set; }
    }
}
