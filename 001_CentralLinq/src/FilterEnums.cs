/*
 * Defines the choices for building filters: a logical operator that joins conditions, and the
 * comparison operators a single condition may use. Each member carries a Display name for
 * user-facing labels. TypeExtensions.ApplicableFilterOperators picks which comparison operators
 * fit a given column type.
 */
using System.ComponentModel.DataAnnotations;

namespace Central.Linq
{
    /// <summary>
    /// Joins two filter conditions.
    /// </summary>
    public enum LogicalOperator
    {
        [Display(Name = "И")]
        And,
        [Display(Name = "ИЛИ")]
        Or
    }

    public enum FilterOperator
    {
        [Display(Name = "Меньше")]
        IsLessThan,
        [Display(Name = "Меньше или равно")]
        IsLessThanOrEqualTo,
        [Display(Name = "Равно")]
        IsEqualTo,
        [Display(Name = "Не равно")]
        IsNotEqualTo,
        [Display(Name = "Больше или равно")]
        IsGreaterThanOrEqualTo,
        [Display(Name = "Больше")]
        IsGreaterThan,
        /// <summary>
        /// TypeExtensions offers IsNull and IsNotNull for strings and for value types other than
        /// bool.
        /// </summary>
        [Display(Name = "Пусто")]
        IsNull,
        [Display(Name = "Не пусто")]
        IsNotNull,
        /// <summary>
        /// The six string operators from here down are offered by TypeExtensions only for string
        /// columns.
        /// </summary>
        [Display(Name = "Начинается на")]
        StartsWith,
        [Display(Name = "Не начинается на")]
        DoesNotStartsWith,
        [Display(Name = "Оканчивается на")]
        EndsWith,
        [Display(Name = "Не оканчивается на")]
        DoesNotEndsWith,
        [Display(Name = "Содержит")]
        Contains,
        [Display(Name = "Не содержит")]
        DoesNotContain,
    }
}
