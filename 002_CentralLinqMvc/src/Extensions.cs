/*
 * Turns field metadata into field definitions. ToFieldDefinition projects a queryable of FieldInfo
 * lazily. ToFieldManager projects an enumerable and adds each result to a new FieldManager, which
 * InfoManager uses to build its default manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Central.Linq.Mvc
{
    /// <summary>
    /// Extensions methods    
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Converts source to FieldDefinition instance queryable collections
        /// </summary>
        /// <param name="source">collection of Fields</param>
        public static IEnumerable<FieldDefinition> ToFieldDefinition(this IQueryable<FieldInfo> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // The query is deferred, so nothing is built until the result is enumerated; each
            // FieldDefinition receives the field's Name for both arguments.
            return from x in source
                   select new FieldDefinition(x.Name, x.Name);

        }

        public static FieldManager ToFieldManager(this IEnumerable<FieldInfo> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            var list = from x in source
                       select new FieldDefinition(x.Name, x.Name);
            var fm = new FieldManager();

            // Enumerating here runs the projection once, giving one definition per field in source
            // order.
            foreach (FieldDefinition def in list)
            {
                fm.Add(def);
            }

            return fm;
        }

    }
}
