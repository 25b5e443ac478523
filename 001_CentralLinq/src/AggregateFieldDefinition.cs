using System.Collections.Generic;

namespace Central.Linq
{
    /// <summary>
    /// Describes a field of a group and the aggregate functions offered for it.
    /// </summary>
    public class AggregateFieldDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AggregateFieldDefinition"/> class.
        /// </summary>
        /// <param name="field">
        /// The name of the field.
        /// </param>
        /// <param name="aggregateFunctions">
        /// The aggregate functions offered for the field.
        /// </param>
        public AggregateFieldDefinition(string field, params AggregateFunctionDefinition[] aggregateFunctions)
        {
            Field = field;
            AggregateFunctions = aggregateFunctions;
        }

        /// <summary>
        /// Gets or sets the name of the field.
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// Gets the aggregate functions offered for the field.
        /// </summary>
        public IEnumerable<AggregateFunctionDefinition> AggregateFunctions { get; private set; }
    }
}
