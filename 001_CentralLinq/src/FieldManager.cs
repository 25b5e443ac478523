using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Central.Linq
{
    /// <summary>
    /// Describes a collection of fields to select.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This class is the main manager class for this project and uses many references to be clear.")]
    public class FieldManager
    {
        /// <summary>
        /// The collection of field definitions.
        /// </summary>
        private Collection<FieldDefinition> fieldDefinitions;

        /// <summary>
        /// The predicate definition for the field.
        /// </summary>
        private SelectPredicate predicateDefinition;

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldManager"/> class.
        /// </summary>
        public FieldManager()
        {
            fieldDefinitions = new Collection<FieldDefinition>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldManager"/> class.
        /// </summary>
        /// <param name="fieldDefinitionCollection">
        /// The collection of field definitions.
        /// </param>
        public FieldManager(Collection<FieldDefinition> fieldDefinitionCollection)
        {
            // The caller's collection is kept by reference, not copied, so later changes by the
            // caller show up here and a null argument leaves the manager with no fields until Add
            // creates one.
            fieldDefinitions = fieldDefinitionCollection;
        }

        /// <summary>
        /// Gets the collection of field definitions.
        /// </summary>
        public IEnumerable<FieldDefinition> FieldDefinitions
        {
            get { return fieldDefinitions; }
        }

        /// <summary>
        /// Gets or sets the predicate definition.
        /// </summary>
        public SelectPredicate PredicateDefinition
        {
            get
            {
                return predicateDefinition;
            }

            set
            {
                predicateDefinition = value;
            }
        }

        /// <summary>
        /// Gets the select predicate.
        /// </summary>
        public SelectPredicate Predicate
        {
            get { return GeneratePredicate(); }
        }

        /// <summary>
        /// Gets the total amount of fields in the predicate.
        /// </summary>
        public int Count
        {
            get
            {
                int tmpCount = fieldDefinitions == null ? 0 : fieldDefinitions.Count;
                // A predicate definition counts as one field only when its select text is
                // non-empty; its values are not counted here.
                tmpCount += PredicateDefinition == null || String.IsNullOrEmpty(PredicateDefinition.Select) ? 0 : 1;
                return tmpCount;
            }
        }

        /// <summary>
        /// Determines whether this <see cref="FieldManager"/> is equal to another instance of a <see cref="FieldManager"/>.
        /// </summary>
        /// <param name="obj">
        /// The object to compare for equality.
        /// </param>
        /// <returns>
        /// True if both instances have the same property values and field definitions.
        /// </returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as FieldManager);
        }

        /// <summary>
        /// Determines whether this <see cref="FieldManager"/> is equal to another instance of a <see cref="FieldManager"/>.
        /// </summary>
        /// <param name="other">
        /// The instance of the other object to compare.
        /// </param>
        /// <returns>
        /// True if both instances have the same property values and field definitions.
        /// </returns>
        public bool Equals(FieldManager other)
        {
            // Both sides must agree on which collections and predicates are null before any
            // contents are compared.
            if (other == null || other.FieldDefinitions == null != (FieldDefinitions == null) || other.PredicateDefinition == null != (PredicateDefinition == null))
            {
                return false;
            }

            if (other.PredicateDefinition != null && PredicateDefinition != null && !other.PredicateDefinition.Equals(PredicateDefinition))
            {
                return false;
            }

            if (other.FieldDefinitions != null && FieldDefinitions != null)
            {
                // Both sides must hold as many fields and each of the other's must be found here,
                // so that field order does not matter and no comparer is needed.
                if (other.FieldDefinitions.Count() != FieldDefinitions.Count() || !other.FieldDefinitions.All(f => FieldDefinitions.Contains(f)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the hash code of the instance.
        /// </summary>
        /// <returns>
        /// The integer value of the hash code.
        /// </returns>
        public override int GetHashCode()
        {
            // Either may be unset. The fields add their count, not their order, so managers that
            // Equals finds equal hash alike.
            return (PredicateDefinition == null ? 0 : PredicateDefinition.GetHashCode()) ^ Count;
        }

        /// <summary>
        /// Adds a field definition.
        /// </summary>
        /// <param name="fieldDefinition">
        /// Instance of the field definition.
        /// </param>
        public void Add(FieldDefinition fieldDefinition)
        {
            if (fieldDefinition == null)
            {
                return;
            }

            if (fieldDefinitions == null)
            {
                fieldDefinitions = new Collection<FieldDefinition>();
            }

            // Duplicates are detected with FieldDefinition.Equals, which compares name and
            // expression.
            if (!fieldDefinitions.Contains(fieldDefinition))
            {
                fieldDefinitions.Add(fieldDefinition);
            }
        }

        /// <summary>
        /// Removes a field definition.
        /// </summary>
        /// <param name="fieldDefinition">
        /// Instance of the field definition.
        /// </param>
        public void Remove(FieldDefinition fieldDefinition)
        {
            if (fieldDefinition == null)
            {
                return;
            }

            if (fieldDefinitions != null)
            {
                fieldDefinitions.Remove(fieldDefinition);
            }
        }

        /// <summary>
        /// Removes all the field definitions.
        /// </summary>
        public void Clear()
        {
            if (fieldDefinitions != null)
            {
                fieldDefinitions.Clear();
            }
        }
        
        /// <summary>
        /// Generates the select predicate.
        /// </summary>
        /// <returns>
        /// The select predicate.
        /// </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This is a simple predicate generation and is more readable as one method.")]
        private SelectPredicate GeneratePredicate()
        {
            string selectString = String.Empty;
            int index = 0;
            Collection<object> values = new Collection<object>();
            StringBuilder sbAux = new StringBuilder();
            string tmpString = string.Empty;
            bool first = false;

            // The predicate definition's select text goes first, and its values take the lowest
            // positions in the combined value list.
            if (PredicateDefinition != null && !string.IsNullOrEmpty(PredicateDefinition.Select))
            {
                // The lock is taken on the shared definition object itself, so any other code
                // locking the same object is serialised with this copy.
                lock (PredicateDefinition)
                {
                    selectString = PredicateDefinition.Select;
                    if (PredicateDefinition.Values != null)
                    {
                        foreach (object value in PredicateDefinition.Values)
                        {
                            values.Add(value);
                        }

                        // The index tracks how many values come before the next field, matching
                        // the position each value will have in the combined list.
                        index += PredicateDefinition.Count;
                    }
                }
            }

            if (FieldDefinitions != null)
            {
                lock (FieldDefinitions)
                {
                    foreach (FieldDefinition f in FieldDefinitions)
                    {
                        // Each field numbers its placeholders from @0, so they are shifted by the
                        // count of the values placed before it.
                        string select = Regex.Replace(f.Predicate.Select, "@\\d+", match => "@" + (Int32.Parse(match.Value.Substring(1), CultureInfo.InvariantCulture) + index));
                        if (!first)
                        {
                            // The first field is written without a leading separator and every
                            // later one is prefixed with ", ", for example "A, B AS C".
                            tmpString = select;
                            first = true;
                        }
                        else
                        {
                            tmpString = ", " + select;
                        }

                        if (f.Values != null)
                        {
                            foreach (object value in f.Values)
                            {
                                values.Add(value);
                            }

                            index += f.Values.Count;
                        }

                        sbAux.Append(tmpString);
                    }
                }
            }

            // With no definition text the result is just the fields wrapped in "new (...)"; with
            // no fields either this gives "new ()".
            if (string.IsNullOrEmpty(selectString))
            {
                selectString = "new (" + sbAux + ")";
            }
            else
            {
                tmpString = sbAux.ToString();
                // Definition text is wrapped together with the fields only when fields exist;
                // otherwise the definition text is returned as is, unwrapped.
                if (!string.IsNullOrEmpty(tmpString))
                {
                    selectString = "new (" + selectString + ", " + tmpString + ")";
                }
            }

            // The values list is a new collection built here, so later changes to it do not alter
            // the definition or the fields.
            return new SelectPredicate(selectString, values);
        }
    }
}
