/*
 * Holds an ordered list of sort definitions with no duplicates. It renders the list as a dynamic
 * LINQ order-by string such as "Name Ascending, Age Descending". SortDefinition equality compares
 * both name and direction, and Add and Insert use it to move an equal entry rather than repeat it.
 * ChangeSortersByGroups adjusts the list before a grouped query: it keeps only sorters on group or
 * aggregate fields and, if none remain, sorts by the group fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;

namespace Central.Linq
{
    public static class SortManagerExtensions
    {
        /// <summary>
        /// Same as the three-argument form with no field list, so every group field may become a
        /// default sorter.
        /// </summary>
        public static SortManager ChangeSortersByGroups(this SortManager sorters, GroupManager groups)
        {
            return sorters.ChangeSortersByGroups(groups, null);
        }
        /// <summary>
        /// With no groups, the input is returned as is, possibly null. Otherwise a filtered list is
        /// a new manager, so callers must use the returned value.
        /// </summary>
        public static SortManager ChangeSortersByGroups(this SortManager sorters, GroupManager groups, FieldManager fields)
        {
            if (groups != null && groups.Count > 0)
            {
                // A null sorter list is replaced so that group-field defaults can be added below.
                if (sorters == null)
                    sorters = new SortManager();

                if (sorters.Count > 0)
                {
                    SortManager sortersNew = new SortManager();
                    foreach (SortDefinition s in sorters.SortDefinitions)
                    {
                        // Example: with group field Region, aggregate field Total and sorters
                        // Region, Name and Total Descending, only Region and Total Descending
                        // remain.
                        if (!(groups.GroupFields.Contains(s.Name)
                            || (groups.AggregateFields != null ? groups.AggregateFields.Select(o => o.Field).Contains(s.Name) : false)))
                            continue;
                        
                        sortersNew.Add(s);
                    }
                    sorters = sortersNew;
                }

                // This is also reached when every existing sorter was dropped by the filter above.
                if (sorters.Count == 0)
                {
                    // With a field list, only the group fields that are also projected get a
                    // sorter, so the order-by names only fields present after Select.
                    if (fields != null && fields.Count > 0)
                    {                     
                        foreach (string gf in groups.GroupFields)
                        {
                            if (fields.FieldDefinitions.Select(o => o.Name).Contains(gf))
                                sorters.Add(new SortDefinition(gf));
                        }
                    }
                    else
                    { 
                        foreach (string gf in groups.GroupFields)
                            sorters.Add(new SortDefinition(gf));
                    }
                }
            }
            return sorters;
        }
    }

    /// <summary>
    /// One order-by term; both constructors default to ascending.
    /// </summary>
    public class SortDefinition
    {
        public SortDefinition()
        {
            Value = Sort.Ascending;
            Name = "";
        }

        public SortDefinition(string name)
        {
            Value = Sort.Ascending;
            Name = name;
        }

        public string Name { get; set; }
        public Sort Value { get; set; }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as SortDefinition);
        }

        public bool Equals(SortDefinition other)
        {
            if (other == null)
                return false;

            // Names compare ordinally and case-sensitively, and other.Name must not be null.
            return (other.Name.Equals(this.Name) && other.Value.Equals(this.Value));
        }

        public override int GetHashCode()
        {
            // Both name and direction feed the hash, matching Equals.
            return Name.GetHashCode() ^ Value.GetHashCode();
        }
    }

    public class SortManager 
    {
        public SortManager()
        {
            this.sortDefinitions = new Collection<SortDefinition>();
        }

        private Collection<SortDefinition> sortDefinitions;
        public IEnumerable<SortDefinition> SortDefinitions { get { return sortDefinitions; } }

        public string Predicate { get { return this.GeneratePredicate(); } }

        public int Count
        {
            get
            {
                if (sortDefinitions != null)
                    return sortDefinitions.Count;
                else
                    return 0;
            }
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as SortManager);
        }

        public bool Equals(SortManager other)
        {
            // The managers are unequal if exactly one side has null definitions. When both have
            // definitions, entries must match one by one in the same order.
            if (other == null || (other.SortDefinitions == null != (this.SortDefinitions == null) ))
                return false;

            if (other.SortDefinitions == null && this.SortDefinitions == null)
                return true;

            if (!other.SortDefinitions.SequenceEqual(this.SortDefinitions))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // The count serves as the hash; equal managers have equal counts, so they hash alike.
            return this.Count;
        }

        public void Add(SortDefinition sortDefinition)
        {
            if (sortDefinition == null)
                return;

            if (sortDefinitions == null)
                sortDefinitions = new Collection<SortDefinition>();

            // An equal entry is removed and re-added at the end. Example: with [A Ascending, B
            // Ascending], adding A Ascending gives [B Ascending, A Ascending]. A Descending would
            // be added alongside A Ascending instead.
            if (sortDefinitions.Contains(sortDefinition))
                sortDefinitions.Remove(sortDefinition);

            sortDefinitions.Add(sortDefinition);
        }

        public void Insert(int index, SortDefinition sortDefinition)
        {
            if (sortDefinition == null)
                return;

            if (sortDefinitions == null)
                sortDefinitions = new Collection<SortDefinition>();

            // Removal shifts the later items first, so index counts positions after removal. An
            // index past Count throws ArgumentOutOfRangeException.
            if (sortDefinitions.Contains(sortDefinition))
                sortDefinitions.Remove(sortDefinition);

            sortDefinitions.Insert(index, sortDefinition);
        }

        public void Remove(SortDefinition sortDefinition)
        {
            if (sortDefinition == null)
                return;

            if (sortDefinitions != null)
                sortDefinitions.Remove(sortDefinition);
        }

        public void Clear()
        {
            if (sortDefinitions != null)
                sortDefinitions.Clear();
        }

        private string GeneratePredicate()
        {            
            StringBuilder sb = new StringBuilder();
            bool first;
            lock(sortDefinitions)
            {
                if (Count > 0)
                {
                    // first stays false until the first term is written; every later term gets a
                    // comma prefix.
                    first = false;
                    foreach (SortDefinition sortDefinition in SortDefinitions)
                    {
                        if (!first)
                        {
                            // Value prints as the enum member name, giving text like "Name
                            // Ascending".
                            sb.Append(sortDefinition.Name + " " + sortDefinition.Value);
                            first = true;
                        }
                        else
                            sb.Append(", " + sortDefinition.Name + " " + sortDefinition.Value);
                    }
                }
            }

            return sb.ToString();
        }        
    }    
}
