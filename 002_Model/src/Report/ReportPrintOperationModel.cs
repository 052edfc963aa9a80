using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Report {
    /// <summary>
    /// Class that represents the report print operation model
    /// </summary>
    public class ReportPrintOperationModel {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportPrintOperationModel"/> class
        /// </summary>
        public ReportPrintOperationModel() {
            // PrintingInfo reads both dictionaries, so they start empty. A setter given null would
            // make that getter throw.
            this.PagesPrinted = new Dictionary<string, string>();
            this.ColorSelected = new Dictionary<string, string>();
            this.Note = string.Empty;
            // "N" is the default close flag. Callers set another value only when the report should
            // close.
            this.Close = "N";
        }

        /// <summary>
        /// Gets or sets the pages printed
        /// </summary>
        public IDictionary<string, string> PagesPrinted { get; set; }
    
        /// <summary>
        /// Gets or sets the color selected
        /// </summary>
        public IDictionary<string, string> ColorSelected { get; set; }

        /// <summary>
        /// Gets or sets the printing info
        /// </summary>
        public string PrintingInfo {
            // Builds one "page/countColor" entry per PagesPrinted key and joins them with commas.
            // For example, {"1":"3","2":"1"} with ColorSelected {"1":"C"} gives "1/3C,2/1N". An
            // empty PagesPrinted gives an empty string.
            get {
                var lst = new List<string>();
                foreach (KeyValuePair<string, string> item in this.PagesPrinted) {
                // A page with no ColorSelected entry defaults to "N".
                string c = "N";
                    if (this.ColorSelected.ContainsKey(item.Key)) {
                    c = this.ColorSelected[item.Key];
                    }

                    lst.Add(string.Format("{0}/{1}{2}", item.Key, item.Value, c));
                }
                // The entry order follows the enumeration order of the PagesPrinted dictionary.
                return string.Join(",", lst.ToArray());
            }
        }

        /// <summary>
        /// Gets or sets the session id
        /// </summary>
        public string SessionId { get; set; }

        /// <summary>
        /// Gets or sets the action
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// Gets or sets the note
        /// </summary>
        public string Note { get; set; }

        /// <summary>
        /// Gets or sets the close value
        /// </summary>
        public string Close { get; set; }
    }
}
