/*
 * Maps each supported interface to its implementing class and builds a new instance by reflection,
 * through either the parameterless constructor or the one taking a path string.
 */
using System;
using System.Collections.Generic;
using Infrastructure.Implementation;

namespace Infrastructure
{
    public static class InfraFactory
    {
        private static readonly IDictionary<Type, Type> _mapping = new Dictionary<Type, Type>
            {
                { typeof (ISettingInfra), typeof (SettingInfra) }
            };

        public static T CreateInstance<T>()
        {
            // An unmapped T throws KeyNotFoundException from the dictionary lookup.
            return (T)Activator.CreateInstance(_mapping[typeof(T)]);
        }

        public static T CreateInstance<T>(string path)
        {
            return (T)Activator.CreateInstance(_mapping[typeof(T)], path);
        }

    }
}
