/*
 * Describes one model field by name, display name, view-model name and sorting text, with a string
 * dictionary for extra data; InfoManager subclasses fill lists of these.
 */
using System.Collections.Generic;

namespace Central.Linq.Mvc
{
    public class FieldInfo
    {
        /// <summary>
        /// Created in the parameterless constructor, which the four-argument one chains to, and
        /// exposed without a setter: callers can add entries but cannot replace the dictionary.
        /// </summary>
        private Dictionary<string, string> _additionalInfo;

        public FieldInfo()
        {
            _additionalInfo = new Dictionary<string, string>();
        }

        public FieldInfo(string name, string displayName, string viewModelName, string sorting):this()
        {
            DisplayName = displayName;
            Name = name;
            Sorting = sorting;
            ViewModelName = viewModelName;
        }

        public string Name { get; set; }

        public string DisplayName { get; set; }
        public string ViewModelName { get; set; }
       


        public string Sorting { get; set; }

        public Dictionary<string, string> AdditionalInfo
        {
            get { return _additionalInfo; }
        }
    }
}
