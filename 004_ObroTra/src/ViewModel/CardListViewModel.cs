/*
 * Prepares the list of received files for printing. The constructor puts supported files ahead of
 * unsupported ones, counts both, and groups the cards by document name and size into a lookup
 * sorted by status. UpdateDocList uses that lookup to hand each accepted refreshed document to a
 * matching card, then recounts and rebuilds the lookup, so it depends on construction having run
 * first. ClickNext checks the configured printers whenever it is read and, when run, passes the
 * chosen files to the confirmation page through the view model session. ClickSelectAll marks every
 * card selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Model.Enums;
using Model.JobRelease;
using ObroTra.Util;
using ObroTra.View;
using ObroTra.ViewModel.Controls;
using Commons.Enums;
using System.Collections.ObjectModel;
using Infrastructure;
using Model.Settings;
using System.Management;
using DocumentHandler;

namespace ObroTra.ViewModel
{
    public class CardListViewModel : ViewModelBase
    {
        /// <summary>
        /// Milliseconds since the Unix epoch, kept as text and converted only when Created is read.
        /// </summary>
        private string _created;
        private int _supportedFilesCount;
        private int _unsupportedFilesCount;

        private Visibility _unsupportedLabelVisibility;
        private int _filesSelected;
        /// <summary>
        /// Starts at one so Copy reads singular until NumberCopy is set higher.
        /// </summary>
        private int _numberCopy = 1;
        /// <summary>
        /// Overwritten on every read of ClickNext with the WMI default printer name, or with an
        /// empty string when no printer is marked default.
        /// </summary>
        private string defaultPrinterName = "";

        public string TotalSize { get; set; }

        public string ServiceDisplay { get; set; }

        /// <summary>
        /// Key that matches a card to a refreshed document: two entries are equal only when both
        /// name and byte size match, so two files sharing a name but differing in size stay apart.
        /// </summary>
        private class Entry
        {
            public bool notSelected { get; set; }
            public string DocumentName { get; set; }
            public long DocumentSize { get; set; }

            public Entry(string documentName, long size)
            {
                this.DocumentName = documentName;
                this.DocumentSize = size;
            }

            public override bool Equals(object obj)
            {
                var other = obj as Entry;
                if (other == null)
                {
                    return false;
                }
                return (this.DocumentName == other.DocumentName &&
                    this.DocumentSize == other.DocumentSize);
            }

            public override int GetHashCode()
            {
                return this.DocumentName.GetHashCode() ^ this.DocumentSize.GetHashCode();
            }
        }

        /// <summary>
        /// Ranks statuses as RDY 0, PRC 1, FLT 2, INV 3, None 4 and returns y minus x, so higher
        /// ranks sort first: RDY, None, FLT comes out as None, FLT, RDY. A status missing from the
        /// table makes the dictionary lookup throw KeyNotFoundException.
        /// </summary>
        private class FileStatusComparer : IComparer<FileStatusEnum>
        {
            public int Compare(FileStatusEnum x, FileStatusEnum y)
            {
                var orderSwitch = new Dictionary<FileStatusEnum, int>();
                orderSwitch.Add(FileStatusEnum.RDY, 0);
                orderSwitch.Add(FileStatusEnum.PRC, 1);
                orderSwitch.Add(FileStatusEnum.FLT, 2);
                orderSwitch.Add(FileStatusEnum.INV, 3);
                orderSwitch.Add(FileStatusEnum.None, 4);
                return orderSwitch[y] - orderSwitch[x];
            }
        }

        /// <summary>
        /// Cards grouped by name and size, each group sorted by its cards' working file status;
        /// rebuilt after construction and after every UpdateDocList.
        /// </summary>
        private Dictionary<Entry, List<KeyValuePair<FileStatusEnum, BaseCardControlViewModel>>> entries { get; set; }

        public ObservableCollection<BaseCardControlViewModel> FilesToPrint { get; private set; }

        public string Created
        {
            get
            {
                // Convert.ToInt64 turns null into zero and throws FormatException on non-numeric
                // text; the result is shown in local time on a 12-hour clock with AM or PM, using
                // en-US formatting.
                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                DateTime local = dt.AddMilliseconds(Convert.ToInt64(_created)).ToLocalTime();
                return String.Format(new System.Globalization.CultureInfo("en-US"), "{0:dd/MM/yyyy - hh:mm tt}", local);
            }
            set { _created = value; }
        }

        public string SendingInfo
        {
            get
            {
                // Without a service name the sending line stays blank instead of showing a bare
                // timestamp.
                if (string.IsNullOrEmpty(this.ServiceDisplay))
                    return string.Empty;
                return String.Format(ResourceUtil.FindResource("CardListView_sent_to") + " {0} " + ResourceUtil.FindResource("CardListView_at") + " {1}",
                    this.ServiceDisplay, this.Created);
            }
            set { }
        }

        public string Copy
        {
            get
            {
                // Two or more copies use the plural resource; one, zero or a negative count use
                // the singular.
                if (_numberCopy > 1)
                {
                    return ResourceUtil.FindResource("CardListView_copies");
                }
                else
                {
                    return ResourceUtil.FindResource("CardListView_copy");
                }
            }
        }

        public string CardListViewFileCanNotPrinted
        {
            get
            {
                return ResourceUtil.FindResource("CardListView_files_can_not_printed");
            }
            set { }
        }

        public int FilesReceived
        {
            get
            {
                return FilesToPrint.Count;
                }
            set { }
        }

        public int SupportedFilesCount
        {
            get { return this._supportedFilesCount; }
            set
            {
                this._supportedFilesCount = value;
                OnPropertyChanged(() => SupportedFilesCount);
            }
        }

        public int UnsupportedFilesCount
        {
            get { return this._unsupportedFilesCount; }
            set
            {
                this._unsupportedFilesCount = value;
                OnPropertyChanged(() => UnsupportedFilesCount);
            }
        }

        public Visibility UnsupportedLabelVisibility
        {
            get { return this._unsupportedLabelVisibility; }
            set
            {
                this._unsupportedLabelVisibility = value;
                OnPropertyChanged(() => UnsupportedLabelVisibility);
            }
        }

        public int FilesSelected
        {
            get { return this._filesSelected; }
            set
            {
                this._filesSelected = value;
                OnPropertyChanged(() => FilesSelected);
            }
        }

        public BaseCardControlViewModel SelectedItem { get; set; }

        public int NumberCopy
        {
            get { return this._numberCopy; }

            set
            {
                this._numberCopy = value;
                OnPropertyChanged(() => NumberCopy);
                // Copy depends on the count, so its change is raised too, keeping the label's
                // plural in step.
                OnPropertyChanged(() => Copy);
            }
        }

        public CardListViewModel(IEnumerable<BaseCardControlViewModel> filesToPrint)
        {
            // OrderBy is stable, so files sharing a MIME type keep their incoming order; both
            // filters below run over this sorted sequence, and each Count and the collection copy
            // enumerate it again.
            var workingList = filesToPrint.OrderBy(f => f.MimeType);

            var supportedFiles = workingList.Where(f => f.IsSupportedFile);

            var unsupportedFiles = workingList.Where(f => !f.IsSupportedFile);

            SupportedFilesCount = supportedFiles.Count();
            UnsupportedFilesCount = unsupportedFiles.Count();
            UnsupportedLabelVisibility = UnsupportedFilesCount > 0 ?
                Visibility.Visible : Visibility.Collapsed;

            // Supported files fill the collection first and unsupported ones are appended, so
            // unsupported cards sit at the end.
            FilesToPrint = new ObservableCollection<BaseCardControlViewModel>(supportedFiles);

            foreach (var file in unsupportedFiles)
            {
                FilesToPrint.Add(file);
            }

            // The lookup is built from FilesToPrint, so it has to come after the collection is
            // filled.
            BuildEntriesList();
        }

        /// <summary>
        /// Groups every card by name and size, treating a card without a working file as status
        /// None, then sorts each group so None cards come first and RDY cards last, the same order
        /// UpdateDocList gives incoming documents.
        /// </summary>
        private void BuildEntriesList()
        {
            entries = new Dictionary<Entry, List<KeyValuePair<FileStatusEnum, BaseCardControlViewModel>>>();

            foreach (var vm in FilesToPrint)
            {
                var entry = new Entry(vm.DocumentModel.Name, vm.DocumentModel.Size);
                List<KeyValuePair<FileStatusEnum, BaseCardControlViewModel>> list;
                if (!entries.ContainsKey(entry))
                {
                    list = new List<KeyValuePair<FileStatusEnum, BaseCardControlViewModel>>();
                    entries.Add(entry, list);
                }
                else
                {
                    list = entries[entry];
                }

                list.Add(new KeyValuePair<FileStatusEnum, BaseCardControlViewModel>(
                    vm.DocumentModel.WorkingFile == null ? FileStatusEnum.None : vm.DocumentModel.WorkingFile.Status, vm));
            }

            var comparer = new FileStatusComparer();
            foreach (var list in entries.Values)
            {
                // Sorting each group lets UpdateDocList pair the nth document of a name and size
                // with the nth card of that group.
                list.Sort((a, b) => comparer.Compare(a.Key, b.Key));
            }
        }

        /// <summary>
        /// Hands each accepted document to a card with the same name and size. Documents are sorted
        /// with the same comparer as the groups, so a group holding a None card and an RDY card
        /// that receives a PRC and an RDY document gives PRC to the None card and RDY to the RDY
        /// card. Every accepted document must match an existing name and size, and no group may
        /// receive more documents than it has cards.
        /// </summary>
        public void UpdateDocList(IEnumerable<DocumentModel> docs)
        {
            // One enumerator per name and size remembers which card of that group receives the
            // next document.
            var currentPos = new Dictionary<Entry, IEnumerator<KeyValuePair<FileStatusEnum, BaseCardControlViewModel>>>();

            // Documents that are not Accepted are skipped and leave their cards unchanged.
            foreach (var @doc in docs
                                 .Where(d => d.Status == DocumentStatusEnum.Accepted)
                                 .OrderBy(d => d.WorkingFile == null ? FileStatusEnum.None : d.WorkingFile.Status,
                                          new FileStatusComparer()))
            {
                var entry = new Entry(@doc.Name, @doc.Size);

                IEnumerator<KeyValuePair<FileStatusEnum, BaseCardControlViewModel>> enumerator;
                if (!currentPos.ContainsKey(entry))
                {
                    enumerator = entries[entry].GetEnumerator();
                    currentPos.Add(entry, enumerator);
                }
                else
                {
                    enumerator = currentPos[entry];
                }

                enumerator.MoveNext();

                enumerator.Current.Value.SetDocumentModel(@doc);
            }

            //Reset counters.
            var supportedFiles = FilesToPrint.Where(f => f.IsSupportedFile);
            var unsupportedFiles = FilesToPrint.Where(f => !f.IsSupportedFile);

            // Counts and the label are recomputed from the live collection after the cards have
            // received their new documents.
            SupportedFilesCount = supportedFiles.Count();
            UnsupportedFilesCount = unsupportedFiles.Count();
            UnsupportedLabelVisibility = UnsupportedFilesCount > 0 ?
                Visibility.Visible : Visibility.Collapsed;

            // Groups are rebuilt so their order follows the cards' current working file statuses
            // for the next update.
            BuildEntriesList();
        }

        public string GetDefaultPrinter()
        {
            string strDefaultPrinter = "";

            // Returns an empty string when WMI reports no printer marked as default. The searcher,
            // its result and each printer read are disposed, so no COM object is left behind.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * from Win32_Printer"))
            using (ManagementObjectCollection printers = searcher.Get())
            {
                foreach (ManagementBaseObject printer in printers)
                {
                    using (printer)
                    {
                        object printerName = printer.GetPropertyValue("Name");
                        printer.GetPropertyValue("Status");
                        // The Default value is compared as lowercased text, so a boolean True
                        // matches "true".
                        object isDefault = printer.GetPropertyValue("Default");
                        printer.GetPropertyValue("Network");
                        // Stops at the default printer
                        if (isDefault.ToString().ToLower() == "true")
                        {
                            strDefaultPrinter = printerName.ToString();
                            break;
                        }
                    }
                }
            }

            return strDefaultPrinter;
        }

        /// <summary>
        /// Every read of this property loads settings, queries WMI and checks the printers before
        /// building a new command, so these checks run whenever the binding reads it rather than
        /// when the button is pressed.
        /// </summary>
        public ICommand ClickNext
        {
            get
            {

                ISettingInfra settingInfra = InfraFactory.CreateInstance<ISettingInfra>();
                SettingModel setting = settingInfra.Load();
                defaultPrinterName = GetDefaultPrinter();

                // A name of zero or one character leaves the configured printers in place;
                // otherwise both the document and image printers in this loaded settings object
                // become the system default.
                if (defaultPrinterName.Length > 1)
                {
                    setting.DocumentPrinter = defaultPrinterName;
                    setting.ImagePrinter = defaultPrinterName;
                }

                String msgPrinterReady;
                // A printer that is not ready only raises a warning; the command is still returned
                // and can run.
                if (!DocumentHandler.DocumentHandler.Printing.Spooler.IsPrinterReady(setting.DocumentPrinter, out msgPrinterReady))
                {
                    ObroTra.View.PPSViewBase.ShowAlertMessage(new WarningViewModel() { Message = "Printer not ready", Description = msgPrinterReady });
                }

                String msgPrinterReady2;
                // The image printer is checked separately only when its name differs ignoring
                // case, so a printer used for both is warned about once.
                if (!(setting.DocumentPrinter.Equals(setting.ImagePrinter, StringComparison.InvariantCultureIgnoreCase)))
                {
                    if (!DocumentHandler.DocumentHandler.Printing.Spooler.IsPrinterReady(setting.ImagePrinter, out msgPrinterReady2))
                    {
                        ObroTra.View.PPSViewBase.ShowAlertMessage(new WarningViewModel() { Message = "Printer not ready", Description = msgPrinterReady2 });
                    }
                }
                // The command can run only while FilesSelected is above zero.
                return new RelayCommand(
                    () =>
                    {
                        var currentSession = new ConfirmationViewModel();
                        var filesToPrint = new List<BaseCardControlViewModel>();
                        // The list is attached before it is filled; the same object then receives
                        // the files added below.
                        currentSession.ListOfFilesToPrint = filesToPrint;



                        //Redoing the sorting so that the files displayed in the confirmation page
                        //are in the same order as the ones originally displayed to the user.
                        var unprocessedFiles = FilesToPrint.Where(o => o.CurrentFile == null).
                            OrderBy(o => o.DocumentModel.Size);
                        // Processed cards not flagged notSelected come first, followed by cards
                        // without a current file in ascending size; the second group is not
                        // filtered by notSelected.
                        var result = FilesToPrint.Where(o => o.CurrentFile != null && !o.notSelected).Concat(unprocessedFiles);
                        // Only cards marked Selected are passed on, each with its name and page
                        // count copied into the fields used for printing; the copying happens as
                        // AddRange enumerates.
                        filesToPrint.AddRange(result.Where(file => file.Selected).Select(file =>
                        {
                            file.NameToPrint = file.Name;
                            file.PagesNumber = file.NumberOfPages;
                            return file;
                        }));

                        ViewModelSession.Set(currentSession);
                        PPSViewBase.Navigate<ConfirmationView>();



                    },
                    () => FilesSelected > 0);
            }
        }

        public ICommand ClickSelectAll
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // Counts only supported cards not flagged notSelected, while the loop
                        // below marks every card Selected, unsupported ones included; this count
                        // is what enables ClickNext.
                        FilesSelected =
                            FilesToPrint.Count(
                                o => !o.notSelected &&
                                     o.IsSupportedFile);
                        foreach (var file in FilesToPrint)
                        {
                            file.Selected = true;
                        }
                    });
            }
        }
    }
}
