using System;
using System.Collections.Generic;
using DocumentHandler.DocumentHandler.Printing;
using DocumentHandler.DownloadingHandler;

namespace DocumentHandler.DocumentHandler
{
    /// <summary>
    /// Factory static-class to retrieve a new instance of the impl class from its contract.
    /// </summary>
    public static class DocumentHandlerFactory
    {
        private static readonly IDictionary<Type, Type> _mapping = new Dictionary<Type, Type>
            {
                { typeof (IDocumentHandler), typeof (Files.DocumentHandler) },
                { typeof (IImageHandler), typeof (Files.ImageHandler) },
                { typeof (IPrintingProxy), typeof (PrintingProxy) },
                { typeof (IDownloadingModule), typeof (DownloadingModule) }
            };

        public static T GetInstance<T>()
        {
            return (T)Activator.CreateInstance(_mapping[typeof(T)]);
        }
    }
}
