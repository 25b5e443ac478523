/*
 * Turns a QueryParams into a dynamic LINQ query over an IQueryable, using System.Linq.Dynamic.Core
 * string expressions. Each PrepareQuery overload applies, in this order, a projection by the field
 * list, a filter, a grouping and then an ordering. Every step takes its expression text from a
 * manager's Predicate property. Sorting comes last because ChangeSortersByGroups first reshapes
 * the sorters to fit the grouping, and the result replaces par.Sorters on the caller's object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Reflection;

namespace Central.Linq
{
    public static class IQueryableExtensions
    {        
        public static IQueryable<TResult> PrepareQuery<TSource, TResult>(this IQueryable<TSource> source, QueryParams par)
        {
            if (source == null)
                throw new NullReferenceException("source");

            if (par == null)
                return (IQueryable<TResult>)(object)source;

            IQueryable<TResult> q = null;

            // When par.Fields is null, SelectByFields<TResult> builds a default projection from
            // TResult's scalar properties.
            q = source.SelectByFields<TResult>(par.Fields);

            if (par.Filters != null && par.Filters.Count > 0)
                q = q.Where(par.Filters.Predicate.Where, par.Filters.Predicate.Values.ToArray());

            if (par.Groups != null && par.Groups.Count > 0)
                q = q.GroupBy(par.Groups.Predicate.Group, "it").Select<TResult>(par.Groups.Predicate.Select);

            // This assignment mutates par: after the call, the caller's Sorters holds the trimmed
            // or group-derived list.
            par.Sorters = par.Sorters.ChangeSortersByGroups(par.Groups, par.Fields);
            if (par.Sorters != null && par.Sorters.Count > 0)
                q = q.OrderBy(par.Sorters.Predicate);

            return q;
        }

        public static IQueryable PrepareQuery<TSource>(this IQueryable<TSource> source, QueryParams par)
        {
            if (source == null)
                throw new NullReferenceException("source");

            IQueryable q = source;
            if (par == null)
                return q;

            // Unlike the typed overload, a null Fields leaves the rows unprojected here.
            q = source.SelectByFields(par.Fields);

            if (par.Filters != null && par.Filters.Count > 0)
                q = q.Where(par.Filters.Predicate.Where, par.Filters.Predicate.Values.ToArray());

            if (par.Groups != null && par.Groups.Count > 0)
                q = q.GroupBy(par.Groups.Predicate.Group, "it").Select(par.Groups.Predicate.Select);

            par.Sorters = par.Sorters.ChangeSortersByGroups(par.Groups, par.Fields);
            if (par.Sorters != null && par.Sorters.Count > 0)
                q = q.OrderBy(par.Sorters.Predicate);

            return q;
        }
        
        public static IQueryable SelectByFields(this IQueryable source, FieldManager fields)
        {
            if (source == null)
                throw new NullReferenceException("source");

            if (fields == null)
                return source;

            return source.Select(fields.Predicate.Select, fields.Predicate.Values.ToArray());
        }

        public static IQueryable<T> SelectByFields<T>(this IQueryable source, FieldManager fields)
        {
            if (source == null)
                throw new NullReferenceException("source");
            
            if (fields == null)
            {
                // Builds a default field list from T's public instance properties. It keeps
                // strings and other scalars, but skips enums and any type that implements
                // IEnumerable, such as lists and arrays.
                fields = new FieldManager();                
                foreach (PropertyInfo p in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    // Strings are accepted before the collection test, because string implements
                    // IEnumerable.
                    if (p.PropertyType != null && p.PropertyType != typeof(string))
                    {
                        if (p.PropertyType.BaseType != null && p.PropertyType.BaseType == typeof(Enum))
                            continue;
                        List<Type> list = new List<Type>() { typeof(IEnumerable<>), typeof(System.Collections.IEnumerable) };
                        Type[] intfs = p.PropertyType.GetInterfaces();
                        if (intfs.Any(i => list.Any(c => i == c)))
                            continue;
                    }
                    fields.Add(new FieldDefinition(p.Name));
                }
            }
      
            return source.Select<T>(fields.Predicate.Select, fields.Predicate.Values.ToArray());
        }
    }
}
