using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace Central.Linq
{
    /// <summary>
    /// Describes a select field.
    /// </summary>
    public class FieldDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FieldDefinition"/> class.
        /// </summary>
        public FieldDefinition()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldDefinition"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the field.
        /// </param>
        public FieldDefinition(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldDefinition"/> class.
        /// </summary>
        /// <param name="expression">
        /// The expression of the field.
        /// </param>
        /// <param name="name">
        /// The name of the field.
        /// </param>
        public FieldDefinition(string expression, string name)
        {
            Name = name;
            Expression = expression;
        }

        /// <summary>
        /// Gets or sets the field name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the expression value of the select.
        /// </summary>
        public string Expression { get; set; }

        /// <summary>
        /// Gets or sets the values to use in the expression.
        /// </summary>
        public Collection<object> Values { get; private set; }

        /// <summary>
        /// Gets the select predicate.
        /// </summary>
        public SelectPredicate Predicate
        {
            get { return GeneratePredicate(); }
        }

        /// <summary>
        /// The generate predicate.
        /// </summary>
        /// <returns>
        /// An instance of the predicate generated.
        /// </returns>
        private SelectPredicate GeneratePredicate()
        {
            // With no expression the name alone is emitted; otherwise "Expression AS Name", so
            // expression "Price * 2" and name "Total" give "Price * 2 AS Total". Values pass
            // through as the same collection, not a copy, and stay null until something is added.
            return new SelectPredicate(String.IsNullOrEmpty(Expression) ? Name : Expression + " AS " + Name, Values);
        }

        /// <summary>
        /// Determines whether this <see cref="FieldDefinition"/> is equal to another instance of a <see cref="FieldDefinition"/>.
        /// </summary>
        /// <param name="obj">
        /// The object to compare for equality.
        /// </param>
        /// <returns>
        /// True if both instances have the same property values.
        /// </returns>
        public override bool Equals(object obj)
        {
            // The "as" cast turns any other type into null, which the typed overload reports as
            // not equal.
            return Equals(obj as FieldDefinition);
        }

        /// <summary>
        /// Determines whether this <see cref="FieldDefinition"/> is equal to another instance of a <see cref="FieldDefinition"/>.
        /// </summary>
        /// <param name="other">
        /// The instance of the other object to compare.
        /// </param>
        /// <returns>
        /// True if both instances have the same property values.
        /// </returns>
        public bool Equals(FieldDefinition other)
        {
            if (other == null)
            {
                return false;
            }

            // Name and Expression may be unset on either side; an unset one equals only an unset one.
            return string.Equals(other.Name, Name) && string.Equals(other.Expression, Expression);
        }

        /// <summary>
        /// Gets the hash code of the instance.
        /// </summary>
        /// <returns>
        /// The integer value of the hash code.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash combines Name and Expression, so changing either while the instance sits in
            // a hashed collection leaves it filed under the old hash.
            return (Name ?? string.Empty).GetHashCode() ^ (Expression ?? string.Empty).GetHashCode();
        }

        /// <summary>
        /// Adds an object to the field definition's values collection.
        /// </summary>
        /// <param name="expressionValue">
        /// The object to add to the values collection.
        /// </param>
        public void Add(object expressionValue)
        {
            // The collection is created lazily, so Values stays null until the first value arrives.
            if (Values == null)
            {
                Values = new Collection<object>();
            }

            // Null and repeated values are added too, so each placeholder of the expression has its
            // own value at its own position.
            Values.Add(expressionValue);
        }

        /// <summary>
        /// Removes an object from the field definition's values collection.
        /// </summary>
        /// <param name="expressionValue">
        /// The object to remove from the values collection.
        /// </param>
        public void Remove(object expressionValue)
        {
            if (expressionValue == null)
            {
                return;
            }

            // Removing from a collection that was never created does nothing.
            if (Values != null)
            {
                Values.Remove(expressionValue);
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
