// Stands in for the maker's designer library: Obnevio.Project.Settings, one named section of the host's
// settings, values kept by key.
using System;
using System.Collections.Generic;

namespace Obnevio.Project
{
    public class Settings
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Settings(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public T GetSetting<T>(string key, T defaultValue)
        {
            object value;
            if (values.TryGetValue(key, out value) && value != null)
            {
                return value is T ? (T)value : (T)Convert.ChangeType(value, typeof(T));
            }
            return defaultValue;
        }

        public void SetSetting(string key, object value)
        {
            values[key] = value;
        }
    }
}
