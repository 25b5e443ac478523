using System.Globalization;

namespace Central.Linq
{
    /// <summary>
    /// Describes an aggregate function offered for a field of a group.
    /// </summary>
    public class AggregateFunctionDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AggregateFunctionDefinition"/> class.
        /// </summary>
        /// <param name="function">
        /// The aggregate function.
        /// </param>
        /// <param name="isMain">
        /// Whether the function is the one applied to the field.
        /// </param>
        public AggregateFunctionDefinition(AggregateFunction function, bool isMain)
        {
            Function = function;
            IsMain = isMain;
        }

        /// <summary>
        /// Gets or sets the aggregate function.
        /// </summary>
        public AggregateFunction Function { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the function is the one applied to the field.
        /// </summary>
        public bool IsMain { get; set; }

        /// <summary>
        /// Gets the Dynamic LINQ aggregate as a format string, with "{0}" standing for the field,
        /// for example "Sum({0})".
        /// </summary>
        /// <returns>
        /// The format string of the aggregate.
        /// </returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}({{0}})", Function);
        }
    }
}
