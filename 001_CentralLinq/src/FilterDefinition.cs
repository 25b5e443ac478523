using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Central.Linq
{
    /// <summary>
    /// Describes a filter definition for a filter manager.
    /// </summary>
    public class FilterDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterDefinition"/> class.
        /// </summary>
        public FilterDefinition()
            : this(Guid.NewGuid())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterDefinition"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the property that the filter acts upon.
        /// </param>
        /// <param name="op">
        /// The operator of the filter.
        /// </param>
        /// <param name="value">
        /// The value of the filter.
        /// </param>
        public FilterDefinition(string name, FilterOperator op, object value)
            : this(Guid.NewGuid(), name, op, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterDefinition"/> class.
        /// </summary>
        /// <param name="id">
        /// The id used to identify the filter.
        /// </param>
        public FilterDefinition(Guid id)
        {
            Id = id;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterDefinition"/> class.
        /// </summary>
        /// <param name="id">
        /// The id used to identify the filter.
        /// </param>
        /// <param name="name">
        /// The name of the property that the filter acts upon.
        /// </param>
        /// <param name="op">
        /// The operator of the filter.
        /// </param>
        /// <param name="value">
        /// The value of the filter.
        /// </param>
        public FilterDefinition(Guid id, string name, FilterOperator op, object value)
            : this(id)
        {
            Name = name;
            Operator = op;
            Value = value;
        }

        /// <summary>
        /// Gets or sets the name of the property that the filter acts upon.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the operator of the filter.
        /// </summary>
        public FilterOperator Operator { get; set; }

        /// <summary>
        /// Gets or sets the value of the filter.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Gets or sets the id used to identify the filter.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets the predicate value.
        /// </summary>
        public string Predicate
        {
            get { return GeneratePredicate(); }
        }

        /// <summary>
        /// Generates the predicate for the filter definition.
        /// </summary>
        /// <returns>
        /// The string representation of the predicate.
        /// </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This is a big switch that is easier to read as one method.")]
        private string GeneratePredicate()
        {
            string predicate = string.Empty;
            // Each pattern puts "{0}" where the property name goes and "[Value]" where the owning
            // manager later inserts a numbered placeholder. IsNull and IsNotNull carry no
            // "[Value]", so their value is never collected.
            switch (Operator)
            {
                case FilterOperator.IsNull:
                    predicate = "{0}=null";
                    break;
                case FilterOperator.IsNotNull:
                    predicate = "{0}<>null";
                    break;
                case FilterOperator.IsEqualTo:
                    predicate = "{0}=[Value]";
                    break;
                case FilterOperator.IsNotEqualTo:
                    predicate = "{0}<>[Value]";
                    break;
                case FilterOperator.IsGreaterThan:
                    predicate = "{0}>[Value]";
                    break;
                case FilterOperator.IsGreaterThanOrEqualTo:
                    predicate = "{0}>=[Value]";
                    break;
                case FilterOperator.IsLessThan:
                    predicate = "{0}<[Value]";
                    break;
                case FilterOperator.IsLessThanOrEqualTo:
                    predicate = "{0}<=[Value]";
                    break;
                case FilterOperator.Contains:
                    predicate = "{0}.Contains([Value])";
                    break;
                case FilterOperator.DoesNotContain:
                    // Negated forms prefix "Not" in front of the method call, for example "Not
                    // Name.Contains(@0)".
                    predicate = "Not {0}.Contains([Value])";
                    break;
                case FilterOperator.StartsWith:
                    predicate = "{0}.StartsWith([Value])";
                    break;
                case FilterOperator.DoesNotStartsWith:
                    predicate = "Not {0}.StartsWith([Value])";
                    break;
                case FilterOperator.EndsWith:
                    predicate = "{0}.EndsWith([Value])";
                    break;
                case FilterOperator.DoesNotEndsWith:
                    predicate = "Not {0}.EndsWith([Value])";
                    break;
            }

            // An operator not listed leaves the pattern empty, so the predicate is an empty
            // string. The name is inserted as text, so braces in it would be read as format items.
            return String.Format(CultureInfo.CurrentCulture, predicate, Name);
        }

        /// <summary>
        /// Determines whether this <see cref="FilterDefinition"/> is equal to another instance of a <see cref="FilterDefinition"/>.
        /// </summary>
        /// <param name="obj">
        /// The object to compare for equality.
        /// </param>
        /// <returns>
        /// True if both instances have the same property values.
        /// </returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as FilterDefinition);
        }

        /// <summary>
        /// Determines whether this <see cref="FilterDefinition"/> is equal to another instance of a <see cref="FilterDefinition"/>.
        /// </summary>
        /// <param name="other">
        /// The instance of the other object to compare.
        /// </param>
        /// <returns>
        /// True if both instances have the same property values.
        /// </returns>
        public bool Equals(FilterDefinition other)
        {
            if (other == null)
            {
                return false;
            }

            // The id is left out of equality, so two filters with the same name, operator and
            // value are equal even with different ids. An unset name equals only an unset one.
            return string.Equals(other.Name, Name) && other.Operator.Equals(Operator) && ((other.Value == null && Value == null) || (other.Value != null && Value != null && other.Value.Equals(Value)));
        }

        /// <summary>
        /// Gets the hash code of the instance.
        /// </summary>
        /// <returns>
        /// The integer value of the hash code.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash uses the same members as equality and leaves out the id, so equal filters
            // always hash alike. An unset name hashes as an empty one.
            int hashName = (Name ?? string.Empty).GetHashCode();
            int hashOperator = Operator.GetHashCode();
            int hashValue = 0;
            if (Value != null)
            {
                hashValue = Value.GetHashCode();
            }

            return hashName ^ hashOperator ^ hashValue;
        }
    }
}
