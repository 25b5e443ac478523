/*
 * The example's product data. It holds a fixed in-memory list of twelve products and a status enum
 * whose Display attributes give the Russian labels. Products also implement ISuggestable through
 * explicit members, which turn each one into a search suggestion with its name, formatted price
 * and details address. The controller queries All and casts it to ISuggestable for suggestions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Calabonga.Mvc.Extensions;

namespace Example.Models
{
    /// <summary>
    /// Filters on this enum are posted as "Name|Type". ProductInfoManager adds the type name so
    /// that the posted value can be parsed back into a ProductStatus.
    /// </summary>
    public enum ProductStatus
    {
        [Display(Name = "В продаже")]
        OnSale,
        [Display(Name = "Ожидается")]
        Expected,
        [Display(Name = "Снят с продажи")]
        Discontinued
    }

    /// <summary>
    /// A product of the example's in-memory table; its names are also offered as search suggestions.
    /// </summary>
    public class Product : ISuggestable
    {
        /// <summary>
        /// One static list is shared by every request. Ids 1 to 12 are unique, which Details relies
        /// on when it expects at most one match.
        /// </summary>
        public static readonly IList<Product> All = new List<Product>
        {
            new Product { Id = 1, Name = "Apple", Price = 1.20m, Added = new DateTime(2026, 1, 10), InStock = true, Status = ProductStatus.OnSale },
            new Product { Id = 2, Name = "Apricot", Price = 2.50m, Added = new DateTime(2026, 2, 3), InStock = false, Status = ProductStatus.Expected },
            new Product { Id = 3, Name = "Banana", Price = 0.90m, Added = new DateTime(2026, 2, 14), InStock = true, Status = ProductStatus.OnSale },
            new Product { Id = 4, Name = "Cherry", Price = 6.00m, Added = new DateTime(2026, 3, 1), InStock = true, Status = ProductStatus.OnSale },
            new Product { Id = 5, Name = "Date", Price = 8.40m, Added = new DateTime(2026, 3, 22), InStock = false, Status = ProductStatus.Discontinued },
            new Product { Id = 6, Name = "Fig", Price = 5.10m, Added = new DateTime(2026, 4, 5), InStock = true, Status = ProductStatus.OnSale },
            new Product { Id = 7, Name = "Grape", Price = 3.30m, Added = new DateTime(2026, 4, 18), InStock = true, Status = ProductStatus.OnSale },
            new Product { Id = 8, Name = "Kiwi", Price = 0.70m, Added = new DateTime(2026, 5, 9), InStock = false, Status = ProductStatus.Expected },
            new Product { Id = 9, Name = "Lemon", Price = 1.10m, Added = new DateTime(2026, 6, 1), InStock = true, Status = ProductStatus.OnSale },
            new Product { Id = 10, Name = "Mango", Price = 4.80m, Added = new DateTime(2026, 6, 20), InStock = true, Status = ProductStatus.Expected },
            new Product { Id = 11, Name = "Peach", Price = 2.20m, Added = new DateTime(2026, 7, 7), InStock = false, Status = ProductStatus.Discontinued },
            new Product { Id = 12, Name = "Pear", Price = 1.90m, Added = new DateTime(2026, 8, 15), InStock = true, Status = ProductStatus.OnSale }
        };

        public int Id { get; set; }

        public string Name { get; set; }

        public decimal Price { get; set; }

        public DateTime Added { get; set; }

        public bool InStock { get; set; }

        public ProductStatus Status { get; set; }

        /// <summary>
        /// Explicit implementation: Title, Description and Url can be reached only through
        /// ISuggestable, so they do not show up as properties of Product.
        /// </summary>
        string ISuggestable.Title
        {
            get { return Name; }
        }

        string ISuggestable.Description
        {
            // The price always has two decimals in the invariant culture, so 8.40m gives "8.40"
            // whatever the server's culture.
            get { return Price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture); }
        }

        string ISuggestable.Url
        {
            // Builds a site-relative path to the Details action, so Id 7 gives
            // "/Products/Details/7".
            get { return "/Products/Details/" + Id; }
        }
    }
}
