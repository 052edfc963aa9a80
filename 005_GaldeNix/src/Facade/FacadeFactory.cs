using System;
using GaldeNix.Facade.Impl;
using System.Collections.Generic;

namespace GaldeNix.Facade
{
    /// <summary>
    /// Factory static-class to retrieve an instance of the impl class from the contract IFaced*
    /// </summary>
    public static class FacadeFactory
    {
        /// <summary>
        /// Only IReleaseFacade, IStationFacade and IOperatorFacade are mapped; any other T makes
        /// the dictionary lookup throw KeyNotFoundException. Every call builds a new instance
        /// through the parameterless constructor.
        /// </summary>
        public static T CreateInstance<T>()
        {
            return (T)Activator.CreateInstance(_mapping[typeof(T)]);
        }

        private static readonly IDictionary<Type, Type> _mapping = new Dictionary<Type, Type>
        {
            { typeof(IReleaseFacade), typeof(ReleaseFacade)},
            { typeof(IStationFacade), typeof(StationFacade)},
            { typeof(IOperatorFacade), typeof(OperatorFacade)}
        };
    }
}
