/*
 * Base for per-model field metadata. The constructor asks the subclass to fill a field list, wraps
 * that list in a ModelInfo and registers a FieldManager built from it under the key "default".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Central.Linq.Mvc
{
    public abstract class InfoManager
    {
        private const string defaultKeyName = "default";

        private readonly Dictionary<string, FieldManager> _fieldManagers;
        private readonly List<FieldInfo> _fieldsList;
        private readonly ModelInfo _modelInfo;


        protected InfoManager()
        {
            _fieldManagers = new Dictionary<string, FieldManager>();
            _fieldsList = new List<FieldInfo>();
            _modelInfo = new ModelInfo();
            // This abstract call runs from the base constructor, so the override executes before
            // the subclass constructor body and cannot rely on state that body sets.
            CreateFieldsList(_fieldsList);
            // Collection wraps the same list instead of copying it, so later changes to
            // _fieldsList show through FieldInfos.
            _modelInfo.Fields = new System.Collections.ObjectModel.Collection<FieldInfo>(_fieldsList);
            CreateDefaultFieldManager();
        }

        protected abstract void CreateFieldsList(List<FieldInfo> fieldsList);

        public IEnumerable<FieldInfo> FieldInfos { get { return _modelInfo.Fields; } }

        /// <summary>
        /// An unknown key gives null instead of throwing; the private dictionary only receives the
        /// "default" entry.
        /// </summary>
        public FieldManager this[string key]
        {
            get
            {
                return _fieldManagers.ContainsKey(key) ? _fieldManagers[key] : null;
            }

        }

        public FieldManager DefaultFieldManager
        {
            get
            {
                return _fieldManagers.ContainsKey(defaultKeyName) ? _fieldManagers[defaultKeyName] : null;
            }
        }


        protected virtual void CreateDefaultFieldManager()
        {
            // An empty field list throws, so each subclass must add at least one field in
            // CreateFieldsList.
            if (_modelInfo.Fields.Count() == 0)
            {
                throw new ArgumentOutOfRangeException("Не найдены поля модели");
            }
            _fieldManagers.Add(defaultKeyName, _modelInfo.Fields.ToFieldManager());
        }
    }
}
