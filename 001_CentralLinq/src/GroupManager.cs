using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Central.Linq
{
    /// <summary>
    /// Describes a collection of fields to group by.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This class is the main manager class for this project and uses many references to be clear.")]
    public class GroupManager
    {
        /// <summary>
        /// The collection of fields to group by.
        /// </summary>
        private Collection<string> groupFields;

        /// <summary>
        /// The collection of fields to create aggregate functions on.
        /// </summary>
        private Collection<AggregateFieldDefinition> aggregateFields;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupManager"/> class.
        /// </summary>
        public GroupManager()
        {
            groupFields = new Collection<string>();
            aggregateFields = new Collection<AggregateFieldDefinition>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupManager"/> class.
        /// </summary>
        /// <param name="groupFields">
        /// The collection of fields to group by.
        /// </param>
        public GroupManager(Collection<string> groupFields)
        {
            // The caller's collection is kept by reference, not copied; a null argument leaves the
            // group empty until Add creates one.
            this.groupFields = groupFields;
            this.aggregateFields = new Collection<AggregateFieldDefinition>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupManager"/> class.
        /// </summary>
        /// <param name="groupFields">
        /// The collection of fields to group by.
        /// </param>
        /// <param name="aggregateFields">
        /// The collection of fields to create aggregate functions on.
        /// </param>
        public GroupManager(Collection<string> groupFields, Collection<AggregateFieldDefinition> aggregateFields)
        {
            this.groupFields = groupFields;
            this.aggregateFields = aggregateFields;
        }

        /// <summary>
        /// Gets the collection of group fields.
        /// </summary>
        public IEnumerable<string> GroupFields
        {
            get { return groupFields; }
        }

        /// <summary>
        /// Gets the collection of aggregate fields.
        /// </summary>
        public IEnumerable<AggregateFieldDefinition> AggregateFields
        {
            get { return aggregateFields; }
        }

        /// <summary>
        /// Gets the group predicate.
        /// </summary>
        public GroupPredicate Predicate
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
                // Only group fields are counted. A manager holding aggregate fields but no group
                // fields counts as empty and generates nothing.
                return groupFields == null ? 0 : groupFields.Count; 
            }
        }

        /// <summary>
        /// Adds a group field.
        /// </summary>
        /// <param name="groupField">
        /// The field name to group by.
        /// </param>
        public void Add(string groupField)
        {
            if (String.IsNullOrEmpty(groupField))
            {
                return;
            }

            if (groupFields == null)
            {
                groupFields = new Collection<string>();
            }

            // Adding an existing field moves it to the end instead of duplicating it, so the order
            // of the most recent adds decides the grouping order.
            if (groupFields.Contains(groupField))
            {
                groupFields.Remove(groupField);
            }

            groupFields.Add(groupField);
        }

        /// <summary>
        /// Inserts a group field.
        /// </summary>
        /// <param name="index">
        /// The index to insert the group field.
        /// </param>
        /// <param name="groupField">
        /// The field name to group by.
        /// </param>
        public void Insert(int index, string groupField)
        {
            if (String.IsNullOrEmpty(groupField))
            {
                return;
            }

            if (groupFields == null)
            {
                groupFields = new Collection<string>();
            }

            // The existing entry is removed before the insert, so the index applies to the
            // shortened list. An index past the end throws ArgumentOutOfRangeException.
            if (groupFields.Contains(groupField))
            {
                groupFields.Remove(groupField);
            }

            groupFields.Insert(index, groupField);
        }

        /// <summary>
        /// Removes a group field.
        /// </summary>
        /// <param name="groupField">
        /// The field name to group by.
        /// </param>
        public void Remove(string groupField)
        {
            if (string.IsNullOrEmpty(groupField))
            {
                return;
            }

            if (groupFields != null)
            {
                groupFields.Remove(groupField);
            }
        }

        /// <summary>
        /// Removes all group fields.
        /// </summary>
        public void Clear()
        {
            if (groupFields != null)
            {
                groupFields.Clear();
            }
        }

        /// <summary>
        /// Adds an aggregate field.
        /// </summary>
        /// <param name="aggregateField">
        /// The aggregate field definition to add.
        /// </param>
        public void AddAggregateField(AggregateFieldDefinition aggregateField)
        {
            if (aggregateField == null)
            {
                return;
            }

            if (aggregateFields == null)
            {
                aggregateFields = new Collection<AggregateFieldDefinition>();
            }

            if (!aggregateFields.Contains(aggregateField))
            {
                aggregateFields.Add(aggregateField);
            }
        }

        /// <summary>
        /// Removes an aggregate field.
        /// </summary>
        /// <param name="aggregateField">
        /// The aggregate field definition to remove.
        /// </param>
        public void RemoveAggregateField(AggregateFieldDefinition aggregateField)
        {
            if (aggregateField == null)
            {
                return;
            }

            if (aggregateFields != null)
            {
                aggregateFields.Remove(aggregateField);
            }
        }

        /// <summary>
        /// Removes all aggregate fields.
        /// </summary>
        public void ClearAggregateFields()
        {
            if (aggregateFields != null)
            {
                aggregateFields.Clear();
            }
        }

        /// <summary>
        /// Generates the group predicate.
        /// </summary>
        /// <returns>
        /// The group predicate.
        /// </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This predicate generation is very complex and easier to read as one method.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Number of references to predicate classes is required in this method although below limit.")]
        private GroupPredicate GeneratePredicate()
        {
            GroupPredicate groupPredicate = new GroupPredicate();
            StringBuilder sbAux = new StringBuilder();
            // With no group fields both Group and Select stay null.
            if (Count > 0)
            {
                lock (GroupFields)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (string f in GroupFields)
                    {
                        if (sb.Length == 0)
                        {
                            sb.Append(f);
                            // Each group field is read back from the grouping key under its own
                            // name, for example "Key.City AS City".
                            sbAux.Append(string.Format(CultureInfo.CurrentCulture, "Key.{0} AS {0}", f));
                        }
                        else
                        {
                            sb.Append(", " + f);
                            sbAux.Append(string.Format(CultureInfo.CurrentCulture, ", Key.{0} AS {0}", f));
                        }                        
                    }

                    // Group fields are joined into an anonymous key, for example "new (City,
                    // Country)".
                    groupPredicate.Group = string.Format(CultureInfo.CurrentCulture, "new ({0})", sb.ToString());
                }

                if (AggregateFields != null)
                {
                    lock (AggregateFields)
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (AggregateFieldDefinition a in AggregateFields)
                        {
                            // Aggregates on a field that is already a group field are skipped,
                            // since that field already appears as a key column.
                            if (!GroupFields.Contains(a.Field))
                            {
                                foreach (AggregateFunctionDefinition function in a.AggregateFunctions)
                                {
                                    // Only the first function flagged as main is used for each
                                    // field. Its text is treated as a format string with "{0}"
                                    // standing for the field, and the result is aliased back to
                                    // the field name.
                                    if (function.IsMain)
                                    {
                                        sb.Append(", " + string.Format(CultureInfo.CurrentCulture, function.ToString(), a.Field) + " AS " + a.Field);
                                        break;
                                    }
                                }
                            }
                        }

                        groupPredicate.Select = string.Format(CultureInfo.CurrentCulture, "new ({0}{1})", sbAux.ToString(), sb.ToString());
                    }
                }
                else
                {
                    // With no aggregate collection the select holds only the key columns.
                    groupPredicate.Select = string.Format(CultureInfo.CurrentCulture, "new ({0})", sbAux.ToString());
                }
            }

            return groupPredicate;
        }
    }
}
