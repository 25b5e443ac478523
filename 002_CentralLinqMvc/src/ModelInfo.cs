/*
 * Holds a model's field list. The list constructor wraps the given IList in a new Collection,
 * replacing the empty one the parameterless constructor sets first.
 */
using System.Collections.Generic;

namespace Central.Linq.Mvc
{
    public class ModelInfo
    {
        public ModelInfo()
        {
            Fields = new System.Collections.ObjectModel.Collection<FieldInfo>();
        }

        public ModelInfo(IList<FieldInfo> fields):this()
        {
            Fields = new System.Collections.ObjectModel.Collection<FieldInfo>(fields);
        }

        public IEnumerable<FieldInfo> Fields { get; set; }
    }
}
