using System.Collections.Generic;
using System.Linq;
using Central.Linq;
using Central.Linq.Mvc;

namespace Example.Models
{
    /// <summary>
    /// One page of the product list, filtered by the visitor's filters.
    /// </summary>
    public class ProductsPage : PreparableViewModel<Product, ProductViewModel>
    {
        public ProductsPage(IList<FilterDefinition> filters, int? page, IQueryable<Product> products)
            : base(filters, page, products)
        {
        }

        protected override InfoManager InitializeInfoManager()
        {
            return new ProductInfoManager();
        }
    }
}
