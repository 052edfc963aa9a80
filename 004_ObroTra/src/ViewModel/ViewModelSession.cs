/*
 * Keeps a process-wide store of objects keyed by string, with the type's full name as the default
 * key. Set and Get match keys ignoring case, Clear<T> removes only an exact match, and ClearAll
 * also cleans up the downloading module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentHandler.DocumentHandler;

namespace ObroTra.ViewModel
{
    public static class ViewModelSession
    {
        private static readonly IDictionary<string, object> _data = new Dictionary<string, object>();

        public static void Set<T>(T obj)
        {
            Set<T>(typeof(T).FullName, obj);
        }

        public static void Set<T>(string key, T obj)
        {
            // A key matching in any case is replaced: with "User" stored, Set("user", x) removes
            // "User" and adds "user".
            var found = _data.FirstOrDefault(o => String.Compare(o.Key, key, StringComparison.OrdinalIgnoreCase) == 0);
            if (!string.IsNullOrEmpty(found.Key) && _data.ContainsKey(found.Key))
                _data.Remove(found.Key);
            _data.Add(key, obj);
        }

        public static T Get<T>()
        {
            return Get<T>(typeof(T).FullName);
        }

        public static T Get<T>(string key)
        {
            // With no match, the default pair's null Value is cast, giving null for reference
            // types and throwing for value types.
            return (T)_data.FirstOrDefault(o => String.Compare(o.Key, key, StringComparison.OrdinalIgnoreCase) == 0).Value;
        }

        public static void Clear<T>()
        {
            string key = typeof(T).FullName;

            if(key != null && _data.ContainsKey(key))
                _data.Remove(key);
        }

        public static void ClearAll()
        {
            DocumentHandlerFactory.GetInstance<IDownloadingModule>().CleanUp();
            _data.Clear();
        }
    }
}
