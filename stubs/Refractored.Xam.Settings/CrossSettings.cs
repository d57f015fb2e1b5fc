// Stand-in for the Refractored.Xam.Settings package (not served here): the app's settings kept in
// a key-value store for as long as the app runs.
using System.Collections.Generic;
using Refractored.Xam.Settings.Abstractions;

namespace Refractored.Xam.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);
        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Refractored.Xam.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new Store();

        class Store : ISettings
        {
            readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public T GetValueOrDefault<T>(string key, T defaultValue)
            {
                return values.TryGetValue(key, out var value) ? (T)value : defaultValue;
            }

            public bool AddOrUpdateValue<T>(string key, T value)
            {
                values[key] = value;
                return true;
            }
        }
    }
}
