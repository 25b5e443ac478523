/*
 * Lists the aggregate totals offered for a column, each with a Display name for labels. None means
 * no total.
 */
using System.ComponentModel.DataAnnotations;

namespace Central.Linq
{
    public enum AggregateFunction
    {
        [Display(Name = "Не выбрана")]
        None,
        [Display(Name = "Сумма")]
        Sum,
        [Display(Name = "Минимальное")]
        Min,
        [Display(Name = "Максимальное")]
        Max,
        [Display(Name = "Среднее")]
        Average,
    }
}
