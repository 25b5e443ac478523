/*
 * Carries one filter as posted from the form: field name, label, operator and raw text value. Each
 * instance gets a fresh Guid Id, which CreateFieldDefinition copies into the FilterDefinition that
 * deletion later looks up.
 */
using System.Web.Mvc;

namespace Central.Linq.Mvc
{
    public class FilterParam
    {
        public FilterParam()
        {
            DisplayName = "Не задано";
            Id = System.Guid.NewGuid();
        }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public FilterOperator Operator { get; set; }

        public string Value { get; set; }

        public System.Guid Id { get; set; }
    }
}
