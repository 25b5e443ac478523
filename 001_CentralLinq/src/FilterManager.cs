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
    /// Describes a collection of filters used for filtering.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This class is the main manager class for this project and uses many references to be clear.")]
    public class FilterManager
    {
        /// <summary>
        /// The collection of filter definitions.
        /// </summary>
        private Collection<FilterDefinition> filterDefinitions;
        
        /// <summary>
        /// The collection of the child filter definitions.
        /// </summary>
        private Collection<FilterManager> childFilterDefinitions;

        /// <summary>
        /// The predicate definition for the manager.
        /// </summary>
        private FilterPredicate predicateDefinition;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterManager"/> class.
        /// </summary>
        public FilterManager()
        {
            filterDefinitions = new Collection<FilterDefinition>();
            childFilterDefinitions = new Collection<FilterManager>();
            LogicalOperator = LogicalOperator.And;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterManager"/> class.
        /// </summary>
        /// <param name="logicalOperator">
        /// The logical operator to use with the combined filter definitions.
        /// </param>
        public FilterManager(LogicalOperator logicalOperator)
        {
            filterDefinitions = new Collection<FilterDefinition>();
            childFilterDefinitions = new Collection<FilterManager>();
            LogicalOperator = logicalOperator;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterManager"/> class.
        /// </summary>
        /// <param name="logicalOperator">
        /// The logical operator to use with the combined filter definitions.
        /// </param>
        /// <param name="filterDefinitions">
        /// The collection of filter definitions.
        /// </param>
        public FilterManager(LogicalOperator logicalOperator, Collection<FilterDefinition> filterDefinitions)
        {
            // The caller's collection is kept by reference, not copied, so later changes by the
            // caller show up here.
            this.filterDefinitions = filterDefinitions;
            childFilterDefinitions = new Collection<FilterManager>();
            LogicalOperator = logicalOperator;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterManager"/> class.
        /// </summary>
        /// <param name="logicalOperator">
        /// The logical operator to use with the combined filter definitions.
        /// </param>
        /// <param name="filterDefinitions">
        /// The collection of filter definitions.
        /// </param>
        /// <param name="childFilterDefinitions">
        /// The collection of filter managers added to this instance of a filter manager.
        /// </param>
        public FilterManager(LogicalOperator logicalOperator, Collection<FilterDefinition> filterDefinitions, Collection<FilterManager> childFilterDefinitions)
        {
            this.filterDefinitions = filterDefinitions;
            this.childFilterDefinitions = childFilterDefinitions;
            LogicalOperator = logicalOperator;
        }

        /// <summary>
        /// Gets or sets the logical operator to use with the combined filter definitions.
        /// </summary>
        public LogicalOperator LogicalOperator { get; set; }

        /// <summary>
        /// Gets the collection of filter definitions.
        /// </summary>
        public IEnumerable<FilterDefinition> FilterDefinitions
        {
            get { return filterDefinitions; }
        }
        
        /// <summary>
        /// Gets the collection of child filter managers.
        /// </summary>
        public IEnumerable<FilterManager> ChildFilterDefinitions
        {
            get { return childFilterDefinitions; }
        }

        /// <summary>
        /// Gets or sets the Predicate Definition.
        /// </summary>
        public FilterPredicate PredicateDefinition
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
        /// Gets the filter predicate.
        /// </summary>
        public FilterPredicate Predicate
        {
            get { return GeneratePredicate(0); }
        }

        /// <summary>
        /// Gets the total amount of filters in the manager.
        /// </summary>
        public int Count
        {
            get
            {
                // Each child manager counts as one entry whatever it holds, and a predicate
                // definition counts as one only when its where text is non-empty.
                int tmpCount = (FilterDefinitions == null ? 0 : filterDefinitions.Count) + (ChildFilterDefinitions == null ? 0 : childFilterDefinitions.Count);
                tmpCount += PredicateDefinition == null || String.IsNullOrEmpty(PredicateDefinition.Where) ? 0 : 1;
                return tmpCount;
            }
        }

        /// <summary>
        /// Determines whether this <see cref="FilterManager"/> is equal to another instance of a <see cref="FilterManager"/>.
        /// </summary>
        /// <param name="obj">
        /// The object to compare for equality.
        /// </param>
        /// <returns>
        /// True if both instances have the same property values and filter definitions.
        /// </returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as FilterManager);
        }

        /// <summary>
        /// Determines whether this <see cref="FilterManager"/> is equal to another instance of a <see cref="FilterManager"/>.
        /// </summary>
        /// <param name="other">
        /// The instance of the other object to compare.
        /// </param>
        /// <returns>
        /// True if both instances have the same property values and filter definitions.
        /// </returns>
        public bool Equals(FilterManager other)
        {
            if (other == null || other.LogicalOperator != LogicalOperator)
            {
                return false;
            }

            if (other.FilterDefinitions == null != (FilterDefinitions == null) || other.ChildFilterDefinitions == null != (ChildFilterDefinitions == null) || other.PredicateDefinition == null != (PredicateDefinition == null))
            {
                return false;
            }

            if (other.PredicateDefinition != null && PredicateDefinition != null && !other.PredicateDefinition.Equals(PredicateDefinition))
            {
                return false;
            }

            if (other.FilterDefinitions != null && FilterDefinitions != null)
            {
                // Both sides must hold as many items and each of the other's must be found here,
                // so that order does not matter and no comparer is needed.
                if (other.FilterDefinitions.Count() != FilterDefinitions.Count() || !other.FilterDefinitions.All(f => FilterDefinitions.Contains(f)))
                {
                    return false;
                }
            }

            if (other.ChildFilterDefinitions != null && ChildFilterDefinitions != null)
            {
                if (other.ChildFilterDefinitions.Count() != ChildFilterDefinitions.Count() || !other.ChildFilterDefinitions.All(c => ChildFilterDefinitions.Contains(c)))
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
            // Any part may be unset. The collections add their counts, not their order, so
            // managers that Equals finds equal hash alike.
            return LogicalOperator.GetHashCode() ^ (PredicateDefinition == null ? 0 : PredicateDefinition.GetHashCode()) ^ Count;
        }

        /// <summary>
        /// Adds a filter definition.
        /// </summary>
        /// <param name="filterDefinition">
        /// Instance of a filter definition.
        /// </param>
        public void Add(FilterDefinition filterDefinition)
        {
            if (filterDefinition == null)
            {
                return;
            }

            filterDefinitions = filterDefinitions ?? new Collection<FilterDefinition>();
            // Duplicates are detected by name, operator and value, so a second filter with the
            // same content is not added even if its id differs.
            if (!filterDefinitions.Contains(filterDefinition))
            {
                filterDefinitions.Add(filterDefinition);
            }
        }

        /// <summary>
        /// Removes a filter definition.
        /// </summary>
        /// <param name="filterDefinition">
        /// Instance of a filter definition.
        /// </param>
        public void Remove(FilterDefinition filterDefinition)
        {
            if (filterDefinition == null)
            {
                return;
            }

            if (filterDefinitions != null)
            {
                filterDefinitions.Remove(filterDefinition);
            }
        }

        /// <summary>
        /// Removes all filter definitions.
        /// </summary>
        public void Clear()
        {
            if (filterDefinitions != null)
            {
                filterDefinitions.Clear();
            }

            if (childFilterDefinitions != null)
            {
                childFilterDefinitions.Clear();
            }

            // Clear also drops the predicate definition, unlike Clear on the other managers, which
            // only empty their own collections.
            PredicateDefinition = null;
        }

        /// <summary>
        /// Adds a filter manager to the children managers.
        /// </summary>
        /// <param name="filters">
        /// The filter manager to add.
        /// </param>
        public void AddChild(FilterManager filters)
        {
            if (filters == null)
            {
                return;
            }

            childFilterDefinitions = childFilterDefinitions ?? new Collection<FilterManager>();
            // Child managers are matched with FilterManager.Equals, so a child with the same
            // content as one already present is not added.
            if (!childFilterDefinitions.Contains(filters))
            {
                childFilterDefinitions.Add(filters);
            }
        }

        /// <summary>
        /// Removes a filter manager from the children managers.
        /// </summary>
        /// <param name="filters">
        /// The filter manager to remove.
        /// </param>
        public void RemoveChild(FilterManager filters)
        {
            if (filters == null)
            {
                return;
            }

            if (childFilterDefinitions != null)
            {
                childFilterDefinitions.Remove(filters);
            }
        }

        /// <summary>
        /// Gets the query predicate and shifts the values indexes.
        /// </summary>
        /// <param name="indexValue">
        /// The index value.
        /// </param>
        /// <returns>
        /// The filter predicate.
        /// </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This predicate generation is very complex and easier to read as one method.")]
        private FilterPredicate GetPredicateFromPredicateDefinition(int indexValue)
        {
            string tmpString = string.Empty;
            Collection<object> values = null;
            if (PredicateDefinition != null && !String.IsNullOrEmpty(PredicateDefinition.Where))
            {
                lock (PredicateDefinition)
                {
                    string find = PredicateDefinition.Where;
                    // Every "@" followed by digits in the definition text is shifted by indexValue
                    // so its placeholders follow the values already placed before it. For example,
                    // "Age > @0 And Id = @1" with indexValue 3 becomes "Age > @3 And Id = @4".
                    string pattern = "@\\d+";
                    tmpString = Regex.Replace(find, pattern, match => 
                        {
                            int intValue;
                            bool wasInt = Int32.TryParse(match.Value.Substring(1), out intValue);
                            // A digit run too large to parse as an integer is left unchanged.
                            return wasInt ? "@" + (intValue + indexValue).ToString(CultureInfo.CurrentCulture) : match.Value;
                        });
                    
                    if (PredicateDefinition.Values != null)
                    {
                        // The values are copied into a new collection so that the values added
                        // later during generation do not change the definition's own list.
                        values = new Collection<object>();
                        foreach (var value in PredicateDefinition.Values)
                        {
                            values.Add(value);
                        }
                    }
                }

                // The values stay null when the definition has none.
                return new FilterPredicate(tmpString, values);
            }
            
            return null;
        }

        /// <summary>
        /// Gets the query predicate.
        /// </summary>
        /// <param name="indexPar">
        /// The param index value.
        /// </param>
        /// <returns>
        /// The filter predicate.
        /// </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This predicate generation is very complex and easier to read as one method.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Number of references to predicate classes is required in this method although below limit.")]
        private FilterPredicate GeneratePredicate(int indexPar)
        {
            string predicate = string.Empty;
            StringBuilder sbAux = new StringBuilder();

            // Get the predicate from the predicate definition.
            FilterPredicate predicateDef = GetPredicateFromPredicateDefinition(indexPar);
            // Definition placeholders take the first positions starting at indexPar, so the
            // following filters start numbering after the definition's value count.
            if (predicateDef != null && !string.IsNullOrEmpty(predicateDef.Where))
            {
                indexPar += predicateDef.Count;
            }
            else
            {
                // With no usable definition, a fresh predicate with an empty value list collects
                // the values from filters and children.
                predicateDef = new FilterPredicate();
            }

            // Generate the combined filters.
            if (FilterDefinitions != null)
            {
                lock (FilterDefinitions)
                {
                    foreach (FilterDefinition f in FilterDefinitions)
                    {
                        if (sbAux.Length == 0)
                        {
                            predicate = f.Predicate;
                        }
                        else
                        {
                            // The operator is written with its enum name, for example " And ",
                            // between filters.
                            predicate = " " + LogicalOperator + " " + f.Predicate;
                        }

                        // Each filter that takes a value gets the next placeholder number, and its
                        // value is appended at that same position. For example, with two filters
                        // and indexPar 0, the text becomes "A=@0 And B>@1" and the values become
                        // [a, b].
                        if (predicate.Contains("[Value]"))
                        {
                            predicate = predicate.Replace("[Value]", "@" + indexPar.ToString(CultureInfo.CurrentCulture));
                            // Add keeps nulls and repeats, so the value list stays in line with
                            // the placeholder numbers.
                            predicateDef.Add(f.Value);
                            ++indexPar;
                        }

                        sbAux.Append(predicate);
                    }
                }
            }

            if (ChildFilterDefinitions != null)
            {
                lock (ChildFilterDefinitions)
                {
                    foreach (FilterManager filter in ChildFilterDefinitions)
                    {
                        // Children with nothing in them are skipped, so no empty "()" is emitted.
                        if (filter.Count > 0)
                        {
                            // The child numbers its placeholders from the current index, so its
                            // values continue the parent's sequence.
                            FilterPredicate filterPredicate = filter.GeneratePredicate(indexPar);
                            // A child holding only empty managers counts but gives no text.
                            if (string.IsNullOrEmpty(filterPredicate.Where))
                            {
                                continue;
                            }

                            if (sbAux.Length == 0)
                            {
                                predicate = "(" + filterPredicate.Where + ")";
                            }
                            else
                            {
                                predicate = " " + LogicalOperator + " (" + filterPredicate.Where + ")";
                            }

                            sbAux.Append(predicate);
                            if (filterPredicate.Values != null)
                            {
                                foreach (var value in filterPredicate.Values)
                                {
                                    predicateDef.Add(value);
                                }

                                // The index advances by the child's value count, which must match
                                // the placeholders the child emitted.
                                indexPar += filterPredicate.Count;
                            }
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(predicateDef.Where))
            {
                predicateDef.Where = sbAux.ToString();
            }
            else if (sbAux.Length > 0)
            {
                // Definition text and the generated filters are always joined with "And", whatever
                // this manager's LogicalOperator is, and the filters are wrapped in parentheses.
                predicateDef.Where += " " + LogicalOperator.And + " (" + sbAux + ")";
            }

            return predicateDef;
        }
    }
}
