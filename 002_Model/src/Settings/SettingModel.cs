using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Model.Settings {
    /// <summary>
    /// Class that represents the settings content
    /// </summary>
    [DataContract(Name = "Settings")]
    public class SettingModel {

        /// <summary>
        /// Cookie that keeps the device id value
        /// </summary>
        public const String CookieDevideID = "ePrintDeviceId";

        /// <summary>
        /// Cookie that keeps the seccret to stations flow
        /// </summary>
        public const String CookieStationTag = "ePrintStationTag";

        /// <summary>
        /// Cookie that keeps the session of user identified by Identification flow
        /// </summary>
        public const String CookieOperatorSession = "ePrintOperatorSession";

        /// <summary>
        /// Cookie that keeps the session of user identified by Certificate flow
        /// </summary>
        public const String CookieCertSession = "ePrintCertSession";

        /// <summary>
        /// Backend cookie name, we need to keep to manage backend session
        /// </summary>
        public const String CookieJSessionID = "JSESSIONID";

        /// <summary>
        /// Header name to carry language value to use when server respond with globalized messages
        /// </summary>
        public const String HeaderCulture = "Accept-Language";

        /// <summary>
        /// Gets the appdication ID to use when call web api endpoints
        /// </summary>
        public string AppID {
            // AppID has no setter and no DataMember, so it is never read from or written to the
            // serialized settings. Every instance returns this same constant.
            get { return "YOUR_APP_ID"; }
        }

        /// <summary>
        /// Gets or sets the base url to call other services
        /// </summary>
        [DataMember(Order = 1)]
        public string BaseUrl { get; set; }

        /// <summary>
        /// Gets or sets the url address to web api gateways
        /// </summary>
        [DataMember(Order = 2)]
        public string WebApiBaseAddress { get; set; }

        /// <summary>
        /// Name of printer that will be used to print documents on the release station
        /// </summary>
        [DataMember(Order = 3)]
        public string DocumentPrinter { get; set; }

        /// <summary>
        /// Name of printer that will be used to print pictures and unsupported documents on the release station
        /// </summary>
        [DataMember(Order = 4)]
        public string ImagePrinter { get; set; }

        /// <summary>
        /// Culture format to display on labels and modal popups
        /// </summary>
        [DataMember(Order = 5)]
        public string Culture { get; set; }

        /// <summary>
        /// Minimam reselution to allow picturrs priting
        /// </summary>
        [DataMember(Order = 6)]
        public int MinimalDPI { get; set; }

        /// <summary>
        /// Time in miliseconds, idle time wait for the user to show restart screen
        /// </summary>
        [DataMember(Order = 7)]
        public long IdleTime { get; set; }

        /// <summary>
        /// Time in miliseconds, when time exceed, session is over and print is blocked
        /// </summary>
        [DataMember(Order = 8)]
        public int JobSessionTimeout { get; set; }

        /// <summary>
        /// Time in miliseconds, time exceeded to display remaining seconds on modals
        /// </summary>
        [DataMember(Order = 9)]
        public int DisplayMessageSessionTime { get; set; }
        
        /// <summary>
        /// Time in miliseconds, what time when exceeded print is blocked
        /// </summary>
        [DataMember(Order = 10)]
        public int DisplayRemainingSessionTime { get; set; }

        /// <summary>
        /// Time in seconds, time to print, when exceeded print is blocked
        /// </summary>
        [DataMember(Order = 11)]
        public int JobPrintingTimeout { get; set; }

        /// <summary>
        /// Pre load the supported files when first screen is created
        /// </summary>
        [DataMember(Order = 12)]
        public bool LoadFilesOnLoading { get; set; }

        /// <summary>
        /// Email or number of contact to get help on errors
        /// </summary>
        [DataMember(Order = 13)]
        public string AdminContact { get; set; }
        
        /// <summary>
        /// Supported file formats, autorized to be used on the machine
        /// </summary>
        [DataMember(Order = 14)]
        public IDictionary<string, string> SupportedFileFormats { get; set; }

        /// <summary>
        /// Gets the map of cookies identifiers
        /// </summary>
        [DataMember(Order = 15)]
        public IDictionary<string, string> Cookies { get; set; }

        /// <summary>
        /// Gets or sets the value of partner identifier enconded in base 64
        /// </summary>
        [DataMember(Order = 16)]
        public string Partner { get; set; }
        
        /// <summary>
        /// Gets or sets the value of printder name registered on server
        /// </summary>
        [DataMember(Order = 17)]
        public string PrinterName { get; set; }

        /// <summary>
        /// Gets or sets the value of station tag enconded in base 64
        /// </summary>
        [DataMember(Order = 18)]
        public string StationTagg { get; set; }

        /// <summary>
        /// Gets or sets the identifier of registered printer device on ePrint system
        /// </summary>
        [DataMember(Order = 19)]
        public int PrinterId { get; set; }

        /// <summary>
        /// Gets or sets the identifier of organization
        /// </summary>
        [DataMember(Order = 20)]
        public int OrganizationId { get; set; }

        /// <summary>
        /// Gets or sets the value of the black and wthite pages cost
        /// </summary>
        [DataMember(Order = 21)]
        public decimal CostBw { get; set; }

        /// <summary>
        /// Gets or sets the value of color pages cost
        /// </summary>
        [DataMember(Order = 22)]
        public decimal CostColor { get; set; }

        /// <summary>
        /// Gets or sets the value of the transaction cost
        /// </summary>
        [DataMember(Order = 23)]
        public decimal? CostTransaction { get; set; }
        
        /// <summary>
        /// Gets or sets the value to determine when allow user to print
        /// </summary>
        [DataMember(Order=24)]
        public bool ShowMinimize { get; set; }

        /// <summary>
        /// Gets or sets the value to show reload and being back buttom
        /// </summary>
        [DataMember(Order=25)]
        public bool ShowFrame { get; set; }
    }
}
