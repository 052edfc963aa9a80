/*
 * Carries the texts and timeout that a warning window displays. Two write-only properties fill
 * these texts from an exception or from an HTTP response and log the source as they do so. The
 * constructor sets the default button label from the resource strings.
 */
using System;
using System.Diagnostics;
using System.Text;
using Commons.Utils;
using Model;
using ObroTra.Util;

namespace ObroTra.ViewModel
{
    /// <summary>
    /// Represent the input values for a warning window
    /// </summary>
    public class WarningViewModel : ViewModelBase
    {
        public String Message { get; set; }
        public String Description { get; set; }
        /// <summary>
        /// Label for main action button
        /// </summary>
        public String PrimaryActionLabel { get; set; }
        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// Write-only. Assigning an exception copies its message for display and hands the whole
        /// exception to the logger.
        /// </summary>
        public Exception LoggerException
        {
            set
            {
                Message = value.Message;
                Logger.Write(value);
            }
        }

        /// <summary>
        /// Write-only. It takes message, optional description and code from the response status,
        /// then logs a warning entry with the URL and each parameter as key:value on its own line.
        /// The parameter lines are left out when Parameters is null.
        /// </summary>
        public ResponseModel ResponseHttp
        {
            set
            {
                Message = value.Header.Status.Message;
                Description = value.Header.Status.OptionalMessage;
                StatusCode = value.Header.Status.Code;

                var messageBuilder = new StringBuilder();
                messageBuilder.AppendLine(String.Format("Error message: {0}", Message));
                messageBuilder.AppendLine(String.Format("Error description: {0}", Description));
                messageBuilder.AppendLine(String.Format("Action url: {0}", value.Url));
                messageBuilder.AppendLine(String.Format("Action parameters:"));
                if (value.Parameters != null)
                {
                    foreach (var param in value.Parameters)
                        messageBuilder.AppendLine(String.Format("{0}:{1}", param.Key, param.Value));
                }
                Logger.Write(EventLogEntryType.Warning, messageBuilder.ToString());
            }
        }

        /// <summary>
        /// The primary button label defaults to the localized OK resource; callers may overwrite it
        /// afterwards.
        /// </summary>
        public WarningViewModel()
        {
            PrimaryActionLabel = ObroTra.Util.ResourceUtil.FindResource("WarningView_ok");
        }


    }
}
