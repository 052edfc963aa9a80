/*
 * Backs the settings screen by loading a settings model through an infrastructure factory and
 * copying its values into bindable properties, each of which raises a change notification when
 * set. The screen edits those properties. The save command loads the model again, writes the
 * edited values over it, stores it and then opens a warning view. The printer list is read live
 * from a printing proxy obtained from a separate factory. Culture and Cookies are held privately,
 * so they are carried from load to save without being exposed for binding.
 */
namespace SettingsWinUI.ViewModel
{
    using DocumentHandler.DocumentHandler;
    using Infrastructure;
    using Model.Settings;
    using SettingsWinUI.Util;
    using SettingsWinUI.View;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Windows.Input;

    public class SettingsViewModel : ViewModelBase
    {
        #region Resources

        /// <summary>
        /// Set once in the constructor and used again by the save command to reload and then store
        /// the model.
        /// </summary>
        private ISettingInfra SettingInfra { get; set; }

        #region Fields

        private string _adminContacte;
        private string _appID;
        private string _baseUrl;
        /// <summary>
        /// Idle time is held as a long, unlike the other numeric settings, which are ints.
        /// </summary>
        private long _idleTime;
        private int _printingTimeout;
        private int _sessionTimeout;
        private bool _loadFilesOnLoading;
        private bool _showMinimize;
        private bool _showFrame;
        private int _minimalDPI;
        private string _documentPrinter;
        private string _imagePrinter;
        private IDictionary<string, string> _supportedFileFormats;

        /// <summary>
        /// Source of the installed printer list; the constructor assigns it as its final step,
        /// after the settings are loaded.
        /// </summary>
        private IPrintingProxy printingProxy;
        private bool _clearCookies;
        private int _sessionTimeoutDisplay;
        private int _sessionRemainingTimeDisplay;
        private string _webApiBaseAddress;

        #endregion Fields

        #region Properties

        public string AdminContact
        {
            get { return _adminContacte; }
            set
            {
                _adminContacte = value;
                // Each setter passes its property as a lambda rather than as a name string, so
                // renaming a property without updating its notification fails to compile.
                OnPropertyChanged(() => AdminContact);
            }
        }

        /// <summary>
        /// Establece o obtiene el identificador de la aplicación.
        /// </summary>
        public string AppID
        {
            get { return _appID; }
            set
            {
                _appID = value;
                OnPropertyChanged(() => AppID);
            }
        }

        /// <summary>
        /// Establece o obtiene la ruta de la pagina base de toda la aplicación.
        /// </summary>
        public string BaseUrl
        {
            get { return _baseUrl; }
            set
            {
                _baseUrl = value;
                OnPropertyChanged(() => BaseUrl);
            }
        }

        /// <summary>
        /// Establece o obtiene el tiempo de inactividad que puede estár activo el ws
        /// </summary>
        public long IdleTime
        {
            get { return _idleTime; }
            set
            {
                _idleTime = value;
                OnPropertyChanged(() => IdleTime);
            }
        }

        public int PrintingTimeout
        {
            get { return _printingTimeout; }
            set
            {
                _printingTimeout = value;
                OnPropertyChanged(() => PrintingTimeout);
            }
        }

        public int SessionTimeout
        {
            get { return _sessionTimeout; }
            set
            {
                _sessionTimeout = value;
                OnPropertyChanged(() => SessionTimeout);
            }
        }

        public bool LoadFilesOnLoading
        {
            get { return _loadFilesOnLoading; }
            set
            {
                _loadFilesOnLoading = value;
                OnPropertyChanged(() => LoadFilesOnLoading);
            }
        }

        public bool ShowMinimize
        {
            get { return _showMinimize; }
            set
            {
                _showMinimize = value;
                OnPropertyChanged(() => ShowMinimize);
            }
        }

        public bool ShowFrame
        {
            get { return _showFrame; }
            set
            {
                _showFrame = value;
                OnPropertyChanged(() => ShowFrame);
            }
        }

        public int MinimalDPI
        {
            get { return _minimalDPI; }
            set
            {
                _minimalDPI = value;
                OnPropertyChanged(() => MinimalDPI);
            }
        }

        /// <summary>
        /// Read straight from the proxy on every get, with no backing field and no change
        /// notification, so the list is whatever the proxy returns when the binding reads it.
        /// </summary>
        public IDictionary<string, string> Printers
        {
            get { return printingProxy.InstalledPrinters; }
        }

        public string DocumentPrinter
        {
            get { return _documentPrinter; }
            set
            {
                _documentPrinter = value;
                OnPropertyChanged(() => DocumentPrinter);
            }
        }

        public string ImagePrinter
        {
            get { return _imagePrinter; }
            set
            {
                _imagePrinter = value;
                OnPropertyChanged(() => ImagePrinter);
            }
        }

        /// <summary>
        /// Holds the dictionary object taken from the loaded model and hands that same reference
        /// back on save, unless the setter has replaced it.
        /// </summary>
        public IDictionary<string, string> SupportedFileFormats
        {
            get { return _supportedFileFormats; }
            set
            {
                _supportedFileFormats = value;
                OnPropertyChanged(() => SupportedFileFormats);
            }
        }

        /// <summary>
        /// The setter only stores the flag and raises no change notification. The flag matters
        /// solely when the save command chooses which cookie collection to write.
        /// </summary>
        public bool ClearCookies
        {
            get { return _clearCookies; }
            set
            {
                _clearCookies = value;
            }
        }

        /// <summary>
        /// Starts as an empty dictionary, so it is not null when no settings were loaded. Otherwise
        /// the constructor replaces it with the loaded model's collection.
        /// </summary>
        private IDictionary<string, string> Cookies = new Dictionary<string, string>();
        /// <summary>
        /// Not exposed for binding. It is kept only so the loaded culture is written back on save.
        /// </summary>
        private string Culture { get; set; }

        public int SessionTimeoutDisplay
        {
            get
            {
                return _sessionTimeoutDisplay;
            }
            set
            {
                _sessionTimeoutDisplay = value;
                OnPropertyChanged(() => SessionTimeoutDisplay);
            }
        }

        public int SessionRemainingTimeDisplay
        {
            get
            {
                return _sessionRemainingTimeDisplay;
            }
            set
            {
                _sessionRemainingTimeDisplay = value;
                OnPropertyChanged(() => SessionRemainingTimeDisplay);
            }
        }

        public string WebApiBaseAddress
        {
            get
            {
                return _webApiBaseAddress;
            }
            set
            {
                _webApiBaseAddress = value;
                OnPropertyChanged(() => WebApiBaseAddress);
            }
        }

        #endregion Properties

        #endregion Resources

        #region Constructores

        public SettingsViewModel()
        {
            // The infrastructure is obtained before loading. The printing proxy is fetched after
            // the load step whether or not anything was found.
            SettingInfra = InfraFactory.CreateInstance<ISettingInfra>();
            var settings = SettingInfra.Load();
            // A null result leaves every property at its default value: null strings, zero
            // numbers, false flags and the empty cookie dictionary.
            if (settings != null)
            {
                AppID = settings.AppID;
                BaseUrl = settings.BaseUrl;
                DocumentPrinter = settings.DocumentPrinter;
                ImagePrinter = settings.ImagePrinter;
                Culture = settings.Culture;
                MinimalDPI = settings.MinimalDPI;
                IdleTime = settings.IdleTime;
                // Several names differ between the view model and the model. SessionTimeout maps
                // to JobSessionTimeout, SessionTimeoutDisplay to DisplayMessageSessionTime,
                // SessionRemainingTimeDisplay to DisplayRemainingSessionTime, and PrintingTimeout
                // to JobPrintingTimeout. The save command uses the same mapping in reverse.
                SessionTimeout = settings.JobSessionTimeout;
                SessionTimeoutDisplay = settings.DisplayMessageSessionTime;
                SessionRemainingTimeDisplay = settings.DisplayRemainingSessionTime;
                PrintingTimeout = settings.JobPrintingTimeout;
                LoadFilesOnLoading = settings.LoadFilesOnLoading;
                ShowMinimize = settings.ShowMinimize;
                ShowFrame = settings.ShowFrame;
                AdminContact = settings.AdminContact;
                SupportedFileFormats = settings.SupportedFileFormats;
                Cookies = settings.Cookies;
            }
            printingProxy = DocumentHandlerFactory.GetInstance<IPrintingProxy>();
        }


        #endregion Constructores
        #region Commands

        /// <summary>
        /// Every read of this property builds a new RelayCommand. The save work runs only when that
        /// command executes.
        /// </summary>
        public ICommand ClickSave
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Writes the current property values into the loaded model, so the fields the
                    // screen does not edit are kept. When ClearCookies is checked, an empty cookie
                    // collection is stored instead of the held one.
                    SettingModel settings = SettingInfra.Load();
                    settings.BaseUrl = BaseUrl;
                    settings.DocumentPrinter = DocumentPrinter;
                    settings.ImagePrinter = ImagePrinter;
                    settings.Culture = Culture;
                    settings.MinimalDPI = MinimalDPI;
                    settings.IdleTime = IdleTime;
                    settings.JobSessionTimeout = SessionTimeout;
                    settings.DisplayMessageSessionTime = SessionTimeoutDisplay;
                    settings.DisplayRemainingSessionTime = SessionRemainingTimeDisplay;
                    settings.JobPrintingTimeout = PrintingTimeout;
                    settings.LoadFilesOnLoading = LoadFilesOnLoading;
                    settings.AdminContact = AdminContact;
                    settings.SupportedFileFormats = SupportedFileFormats;
                    settings.Cookies = _clearCookies ? new Dictionary<string, string>() : Cookies;
                    // If Save throws, the exception leaves the command before the warning view is
                    // created.
                    SettingInfra.Save(settings);

                    // A new warning view is created and shown for each successful save.
                    new WarningView().Show();
                });
            }
        }

        /// <summary>
        /// Like ClickSave, each read of this property returns a fresh command instance.
        /// </summary>
        public ICommand ClickClose
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Close is inherited from ViewModelBase; this command only forwards to it.
                    Close();
                });
            }
        }

        #endregion Commands
    }
}
