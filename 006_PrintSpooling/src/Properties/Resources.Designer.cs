namespace PrintSpooling.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PrintSpooling.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string PS_BUSY {
            get {
                return ResourceManager.GetString("PS_BUSY", resourceCulture);
            }
        }
        
        public static string PS_DOOR_OPEN {
            get {
                return ResourceManager.GetString("PS_DOOR_OPEN", resourceCulture);
            }
        }
        
        public static string PS_ERROR {
            get {
                return ResourceManager.GetString("PS_ERROR", resourceCulture);
            }
        }
        
        public static string PS_INITIALIZING {
            get {
                return ResourceManager.GetString("PS_INITIALIZING", resourceCulture);
            }
        }
        
        public static string PS_IO_ACTIVE {
            get {
                return ResourceManager.GetString("PS_IO_ACTIVE", resourceCulture);
            }
        }
        
        public static string PS_MANUAL_FEED {
            get {
                return ResourceManager.GetString("PS_MANUAL_FEED", resourceCulture);
            }
        }
        
        public static string PS_NO_TONER {
            get {
                return ResourceManager.GetString("PS_NO_TONER", resourceCulture);
            }
        }
        
        public static string PS_NOT_AVAILABLE {
            get {
                return ResourceManager.GetString("PS_NOT_AVAILABLE", resourceCulture);
            }
        }
        
        public static string PS_OFFLINE {
            get {
                return ResourceManager.GetString("PS_OFFLINE", resourceCulture);
            }
        }
        
        public static string PS_OUT_OF_MEMORY {
            get {
                return ResourceManager.GetString("PS_OUT_OF_MEMORY", resourceCulture);
            }
        }
        
        public static string PS_OUTPUT_BIN_FULL {
            get {
                return ResourceManager.GetString("PS_OUTPUT_BIN_FULL", resourceCulture);
            }
        }
        
        public static string PS_PAGE_PUNT {
            get {
                return ResourceManager.GetString("PS_PAGE_PUNT", resourceCulture);
            }
        }
        
        public static string PS_PAPER_JAM {
            get {
                return ResourceManager.GetString("PS_PAPER_JAM", resourceCulture);
            }
        }
        
        public static string PS_PAPER_OUT {
            get {
                return ResourceManager.GetString("PS_PAPER_OUT", resourceCulture);
            }
        }
        
        public static string PS_PAPER_PROBLEM {
            get {
                return ResourceManager.GetString("PS_PAPER_PROBLEM", resourceCulture);
            }
        }
        
        public static string PS_PAUSED {
            get {
                return ResourceManager.GetString("PS_PAUSED", resourceCulture);
            }
        }
        
        public static string PS_PENDING_DELETION {
            get {
                return ResourceManager.GetString("PS_PENDING_DELETION", resourceCulture);
            }
        }
        
        public static string PS_POWER_SAVE {
            get {
                return ResourceManager.GetString("PS_POWER_SAVE", resourceCulture);
            }
        }
        
        public static string PS_PRINTING {
            get {
                return ResourceManager.GetString("PS_PRINTING", resourceCulture);
            }
        }
        
        public static string PS_PROCESSING {
            get {
                return ResourceManager.GetString("PS_PROCESSING", resourceCulture);
            }
        }
        
        public static string PS_SERVER_UNKNOWN {
            get {
                return ResourceManager.GetString("PS_SERVER_UNKNOWN", resourceCulture);
            }
        }
        
        public static string PS_TONER_LOW {
            get {
                return ResourceManager.GetString("PS_TONER_LOW", resourceCulture);
            }
        }
        
        public static string PS_USER_INTERVENTION {
            get {
                return ResourceManager.GetString("PS_USER_INTERVENTION", resourceCulture);
            }
        }
        
        public static string PS_WAITING {
            get {
                return ResourceManager.GetString("PS_WAITING", resourceCulture);
            }
        }
        
        public static string PS_WARMING_UP {
            get {
                return ResourceManager.GetString("PS_WARMING_UP", resourceCulture);
            }
        }
    }
}
