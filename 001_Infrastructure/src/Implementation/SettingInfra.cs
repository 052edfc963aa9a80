/*
 * Stores application settings as an XML file written with DataContractSerializer and keeps one
 * deserialized copy in static state that every instance shares. Load reads the file only when
 * nothing is cached, then merges cookies from a leftover ".pre" copy if one exists; Save writes
 * the file and replaces the cache. Both record the file's last write time so ShouldReloadSettings
 * can spot outside edits. Every MIME helper goes through Load and matches a MIME type against the
 * configured format list, and IconExtension picks an icon from those checks.
 */
using System;
using System.Linq;
using System.Xml;
using Model.Settings;
using System.Runtime.Serialization;
using System.IO;
using System.Diagnostics;
using System.Deployment.Application;


namespace Infrastructure.Implementation
{
    public class SettingInfra : ISettingInfra
    {
        /// <summary>
        /// Cache of the loaded settings, shared by all instances whatever their path; once set,
        /// Load returns it without touching the disk.
        /// </summary>
        private static SettingModel _settingModel = null;
        /// <summary>
        /// Guards the cache and lastWrite. Load calls Save while holding it during migration, which
        /// works because C# locks are re-entrant on the same thread.
        /// </summary>
        protected static object StateThreadSafety = new object();
        /// <summary>
        /// Write time of the settings file as of the last load or save by this process, compared
        /// against the file in ShouldReloadSettings.
        /// </summary>
        private static DateTime lastWrite;

        private const string _archive = "settings.xml";
        private string _appPath;

        /// <summary>
        /// Constructor. Obtains the application path in which the settings archive will be saved.
        /// </summary>
        public SettingInfra()
        {
            _appPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Velvito-Calmelix\IXVEVO ePrint Public");

            // Falls back to the folder of the running executable when the shared data folder has
            // no settings file; the fallback is taken without checking for the file there.
            if (!File.Exists(Path.Combine(_appPath, _archive)))
            {
                _appPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            }
        }

        public SettingInfra(string path)
        {
            _appPath = path;
        }

        /// <summary>
        /// The config path changes if the app is installed using Click-Once or uses Individual files.
        /// </summary>
        /// <returns></returns>
        public string GetConfigPath()
        {
            string configFilePath = null;

            // When deployed by ClickOnce, the deployment's data directory wins over _appPath,
            // including a path passed to the constructor.
            if (ApplicationDeployment.IsNetworkDeployed) // ClickOnce
            {
                configFilePath = ApplicationDeployment.CurrentDeployment.DataDirectory;
            }
            else
            {
                configFilePath = _appPath;
            }

            return configFilePath;
        }

        private string GetConfigFilePath()
        {
            return Path.Combine(GetConfigPath(), _archive);
        }

        /// <summary>
        /// Checks if the configuration file exists.
        /// </summary>
        /// <returns></returns>
        public bool CheckFileExists()
        {
            return File.Exists(GetConfigFilePath());
        }

        public void Save(SettingModel settings)
        {
            lock (StateThreadSafety)
            {
                var dcs = new DataContractSerializer(typeof(SettingModel));
                // Creating the writer overwrites any existing file at the path; the folder must
                // already exist.
                var xmlTextWriter = XmlWriter.Create(GetConfigFilePath(), new XmlWriterSettings { Indent = true });

                dcs.WriteObject(xmlTextWriter, settings);

                xmlTextWriter.Close();

                // Recording the write time here stops ShouldReloadSettings from treating this
                // process's own save as an outside change.
                lastWrite = File.GetLastWriteTime(GetConfigFilePath());

                // The caller's object becomes the cache, so later Load calls return that same
                // instance.
                SettingInfra._settingModel = settings;
            }
        }

        public SettingModel Load()
        {
            lock (StateThreadSafety)
            {                
                // Only the first successful Load reads the disk; later calls, from any instance,
                // return the cache even if the file has changed since.
                if (_settingModel == null) // load if necessary only
                {
                    if (CheckFileExists())
                    {
                        _settingModel = LoadSettingModel(GetConfigFilePath());
                        lastWrite = File.GetLastWriteTime(GetConfigFilePath());
                    }
                    else
                    {
                        // The cache stays null, so the next Load tries the file again.
                        throw new FileNotFoundException("settings.xml is missing");
                    }

                    CheckForSettingsVersionMigration();
                }            
            }

            return _settingModel; 
        }

        private SettingModel LoadSettingModel(string settingsFilePath)
        {
            Console.Write("Loading configuration file from: {0}", settingsFilePath);

            SettingModel settingModel;
            DataContractSerializer dcs = new DataContractSerializer(typeof(SettingModel));
            using (XmlReader textReader = XmlReader.Create(settingsFilePath))
            {
                settingModel = dcs.ReadObject(textReader) as SettingModel;
            }

            return settingModel;
        }

        private void CheckForSettingsVersionMigration()
        {
            // Looks for an older settings file in a ".pre" subfolder of the config folder, e.g.
            // <config>\.pre\settings.xml.
            var settingsFilePath = Path.Combine(GetConfigPath(), ".pre", _archive);
            if (File.Exists(settingsFilePath))
            {
                Console.Write("Migrating configuration file from previews version.");

                var previewsConfigurations = LoadSettingModel(settingsFilePath);

                // Only the cookies are carried over; every other setting keeps its value from the
                // current file.
                _settingModel.Cookies = previewsConfigurations.Cookies;

                // The merged cookies are saved before the whole ".pre" folder is deleted, so the
                // migration happens at most once and loses nothing.
                Save(_settingModel);
                Directory.Delete(Path.Combine(GetConfigPath(), ".pre"), true);
            }
        }

        /// <summary>
        /// Returns True if the settings file was changed.
        /// </summary>
        /// <returns></returns>
        public bool ShouldReloadSettings()
        {
            DateTime fileWritten = File.GetLastWriteTime(GetConfigFilePath());
            // Reports a reload if nothing is cached or the file is newer than the last load or save.
            return (SettingInfra._settingModel == null) || (DateTime.Compare(lastWrite, fileWritten) < 0);
        }

        public bool IsPDF(string mime)
        {
            // True when some entry has this MIME type as its key and "PDF" as its value, e.g. an
            // entry ("application/pdf", "PDF"); the comparison is case-sensitive and an empty list
            // gives false. Load throws FileNotFoundException if no settings exist yet. The other
            // Is* checks work the same way with their own label.
            return this.Load().SupportedFileFormats.Any(f => string.Compare(f.Value, "PDF") == 0 && string.Compare(f.Key, mime) == 0);
        }

        public bool IsImage(string mime)
        {
            return this.Load().SupportedFileFormats.Any(f => string.Compare(f.Value, "Image") == 0 && string.Compare(f.Key, mime) == 0);
        }

        public bool IsTXT(string mime)
        {
            return this.Load().SupportedFileFormats.Any(f => string.Compare(f.Value, "TXT") == 0 && string.Compare(f.Key, mime) == 0);
        }

        public bool IsWord(string mime)
        {
            return this.Load().SupportedFileFormats.Any(f => string.Compare(f.Value, "Word") == 0 && string.Compare(f.Key, mime) == 0);
        }

        public bool IsExcel(string mime)
        {
            return this.Load().SupportedFileFormats.Any(f => string.Compare(f.Value, "Excel") == 0 && string.Compare(f.Key, mime) == 0);
        }
        public bool IsPPT(string mime)
        {
            return this.Load().SupportedFileFormats.Any(f => string.Compare(f.Value, "PPT") == 0 && string.Compare(f.Key, mime) == 0);
        }

        public bool IsDocument(string mime)
        {
            // Counts any matching entry whose label is not "Image" as a document, so PDF, Word,
            // Excel, PPT, TXT and any other label all qualify.
            return this.Load().SupportedFileFormats.Any(f => string.Compare(f.Value, "Image") != 0 && string.Compare(f.Key, mime) == 0);
        }

        public bool IsSupportedFile(string mime)
        {
            // Only image and PDF types count as supported here; a type listed only as Word, for
            // example, returns false.
            return IsImage(mime) || IsPDF(mime);
        }

        public Uri IconExtension(string mime)
        {
            const string PDF_RESOURCE = "pack://application:,,,/ObroTra;component/View/Images/Controls/CardControl/icon_file_extension_pdf.png";
            const string IMG_RESOURCE = "pack://application:,,,/ObroTra;component/View/Images/Controls/CardControl/icon_file_extension_img.png";
            const string DOC_RESOURCE = "pack://application:,,,/ObroTra;component/View/Images/Controls/CardControl/icon_file_extension_doc.png";
            const string PPT_RESOURCE = "pack://application:,,,/ObroTra;component/View/Images/Controls/CardControl/icon_file_extension_ppt.png";
            const string TXT_RESOURCE = "pack://application:,,,/ObroTra;component/View/Images/Controls/CardControl/icon_file_extension_txt.png";
            const string XLS_RESOURCE = "pack://application:,,,/ObroTra;component/View/Images/Controls/CardControl/icon_file_extension_xls.png";
            const string UNKNOWN_RESOURCE = "pack://application:,,,/ObroTra;component/View/Images/Controls/CardControl/icon_file_extension_unknown.png";

            Uri returnUri = null;
            // The order decides the icon when a MIME type is listed under several labels: PDF,
            // then Word, PPT, TXT, Excel, Image. Each check calls Load and rescans the list, and
            // unmatched types get the unknown icon, so the result is never null.
            if (IsPDF(mime))
                returnUri = new Uri(PDF_RESOURCE);
            else if (IsWord(mime))
                returnUri = new Uri(DOC_RESOURCE);
            else if (IsPPT(mime))
                returnUri = new Uri(PPT_RESOURCE);
            else if (IsTXT(mime))
                returnUri = new Uri(TXT_RESOURCE);
            else if (IsExcel(mime))
                returnUri = new Uri(XLS_RESOURCE);
            else if (IsImage(mime))
                returnUri = new Uri(IMG_RESOURCE);
            else
                returnUri = new Uri(UNKNOWN_RESOURCE);
            return returnUri;
        }

    }

}
