/*
 * Sort directions; the member names go verbatim into SortManager's order-by text.
 */
using System.ComponentModel.DataAnnotations;

namespace Central.Linq
{
    public enum Sort
    {
        [Display(Name = "По возрастанию")]
        Ascending,
        [Display(Name = "По убыванию")]
        Descending
    }
}
