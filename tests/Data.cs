/*
 * Test data. It holds five products with known values that the query and view model tests filter,
 * sort and group, and Row, a smaller target type with only some of the same property names, used
 * to check projection.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Central.Linq.Mvc;

namespace Central.Tests
{
    public enum Status
    {
        Active,
        Closed
    }

    public class Product : IPrepareable
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public decimal Price { get; set; }
        public float Weight { get; set; }
        public int Qty { get; set; }
        public DateTime Added { get; set; }
        public bool InStock { get; set; }
        public Status Status { get; set; }

        public static IQueryable<Product> All()
        {
            // Each call builds a new array, so a test cannot change another's data. Only Id 2 is
            // Closed, and the rest have the default Active. InStock is true for 1, 3 and 5. Id 4
            // has a null Name, and Ids 4 and 5 keep the default Weight of zero.
            return new[]
            {
                new Product { Id = 1, Name = "pen", City = "Oslo", Price = 2m, Weight = 1.5f, Qty = 10, Added = new DateTime(2026, 1, 1), InStock = true },
                new Product { Id = 2, Name = "cup", City = "Oslo", Price = 8m, Weight = 2.5f, Qty = 3, Added = new DateTime(2026, 2, 1), Status = Status.Closed },
                new Product { Id = 3, Name = "map", City = "Rome", Price = 12m, Weight = 3f, Qty = 9, Added = new DateTime(2026, 3, 1), InStock = true },
                new Product { Id = 4, Name = null, City = "Rome", Price = 20m, Qty = 2, Added = new DateTime(2026, 4, 1) },
                new Product { Id = 5, Name = "lamp", City = "Oslo", Price = 4m, Qty = 6, Added = new DateTime(2026, 5, 1), InStock = true }
            }.AsQueryable();
        }
    }

    public enum Kind
    {
        [Display(Name = "Простой")]
        Plain,
        [Display(Name = "Особый", ResourceType = typeof(Order))]
        Special
    }

    public class Order
    {
        public Kind Kind { get; set; }
    }

    /// <summary>
    /// Row has no Weight, Added, InStock or Status, so a projection from Product fills only Id,
    /// Name, City, Price and Qty, and only those listed in the field manager.
    /// </summary>
    public class Row
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public decimal Price { get; set; }
        public int Qty { get; set; }
    }
}
