using System.Collections.Generic;
using Central.Linq.Mvc;

namespace Example.Models
{
    /// <summary>
    /// The fields of a product that the list shows and the visitor can filter on.
    /// </summary>
    public class ProductInfoManager : InfoManager
    {
        protected override void CreateFieldsList(List<FieldInfo> fieldsList)
        {
            fieldsList.Add(new FieldInfo("Id", "Номер", "Id", "Id"));
            fieldsList.Add(new FieldInfo("Name", "Название", "Name", "Name"));
            fieldsList.Add(new FieldInfo("Price", "Цена", "Price", "Price"));
            fieldsList.Add(new FieldInfo("Added", "Добавлен", "Added", "Added"));
            fieldsList.Add(new FieldInfo("InStock", "В наличии", "InStock", "InStock"));
            var status = new FieldInfo("Status", "Состояние", "Status", "Status");
            // An enum field is posted as "Name|Type", so that its value can be parsed.
            status.AdditionalInfo["Type"] = typeof(ProductStatus).AssemblyQualifiedName;
            fieldsList.Add(status);
        }
    }
}
