/*
 * The row that the product list shows and the visitor's filters act on. It has the same property
 * names as Product, so the query can project onto it. Display attributes give the labels and
 * descriptions, and Id has none.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Central.Linq.Mvc;

namespace Example.Models
{
    /// <summary>
    /// The row of the product list, which the visitor's filters act on.
    /// </summary>
    public class ProductViewModel : IPrepareable
    {
        public int Id { get; set; }

        [Display(Name = "Название")]
        public string Name { get; set; }

        [Display(Name = "Цена", Description = "Цена за килограмм в евро")]
        public decimal Price { get; set; }

        [Display(Name = "Добавлен")]
        public DateTime Added { get; set; }

        [Display(Name = "В наличии")]
        public bool InStock { get; set; }

        [Display(Name = "Состояние", Description = "Продаётся ли товар сейчас")]
        public ProductStatus Status { get; set; }
    }
}
