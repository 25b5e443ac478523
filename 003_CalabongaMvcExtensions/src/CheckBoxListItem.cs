using System.Web.Mvc;
using System.Web.Routing;

namespace Calabonga.Mvc.Extensions {
    /// <summary>
    /// описывает один элемент для списка со значениями CheckBox
    /// </summary>
    public class CheckBoxListItem {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="value"></param>
        /// <param name="displaytext"></param>
        /// <param name="ischecked"></param>
        public CheckBoxListItem(string value, string displaytext, bool ischecked) {
            // Values are set only here, and the private setters keep an item unchanged afterwards,
            // so the checked state that gets rendered is the one given at construction.
            Value = value;
            DisplayText = displaytext;
            IsChecked = ischecked;
        }
        /// <summary>
        /// Значение
        /// </summary>
        public string Value { get; private set; }
        /// <summary>
        /// Текст для отображения
        /// </summary>
        public string DisplayText { get; private set; }
        /// <summary>
        /// Включен ли элемент в список
        /// </summary>
        public bool IsChecked { get; private set; }
    }

}
