/*
 * Describes a PUT request on the /job/ path that reports on a release session. Each property reads
 * and writes one named parameter through the inherited getParameter and setParameter.
 * SetupParameters splits those names so that the session id goes into the URL path, while printed,
 * action, note and close go into the query string. The constructor presets printed and action with
 * text marking them mandatory, and a caller replaces that text before sending.
 */
using System;
using GaldeNix.data;

namespace GaldeNix.action
{
    /// <summary>
    /// Release attachment report
    /// </summary>
    public class ReleaseSessionReport : ReleaseAction
    {
        /// <summary>
        /// Declared with new, so it hides the base RELATIVEURL; code reading
        /// ReleaseSessionReport.RELATIVEURL gets this value, which the constructor also passes to
        /// the base.
        /// </summary>
        new public const string RELATIVEURL = "/job/";
        /// <summary>
        /// The session id is stored under the name report, so report is the parameter name placed
        /// in the path.
        /// </summary>
        public const string PARAM_JOB = "report";
        public const string PARAM_PRINTED = "printed";
        public const string PARAM_ACTION = "action";
        public const string PARAM_NOTE = "note";
        public const string PARAM_CLOSE = "close";

        /// <summary>
        /// Session id
        /// </summary>
        public string SessionId {
                 get {
                 return getParameter(PARAM_JOB);
             }
             set {
                 setParameter(PARAM_JOB, value);
             }
         }

        /// <summary>
        /// Printed documents string
        /// </summary>
        public string Printed {
                 get {
                 return getParameter(PARAM_PRINTED);
             }
             set {
                 setParameter(PARAM_PRINTED, value);
             }
         }

        /// <summary>
        /// Action for this session report
        /// Default = confirm
        /// </summary>
        public string Action
        {
            get
            {
                return getParameter(PARAM_ACTION);
            }
            set
            {
                setParameter(PARAM_ACTION, value);
            }
        }
        /// <summary>
        /// Not for session description
        /// </summary>
        public string Note
        {
            get
            {
                return getParameter(PARAM_NOTE);
            }
            set
            {
                setParameter(PARAM_NOTE, value);
            }
        }
        /// <summary>
        /// This session needs to be closed when it has successfully reported
        /// </summary>
        public string Close
        {
            get
            {
                return getParameter(PARAM_CLOSE);
            }
            set
            {
                setParameter(PARAM_CLOSE, value);
            }
        }

        public ReleaseSessionReport() : base("PUT", RELATIVEURL)
        {
            setParameter(PARAM_PRINTED, "Mandatory: printed documents");
            setParameter(PARAM_ACTION, "Mandatory: action");
        }

        protected override void EvaluateResponse()
        {
        }

        protected override void SetupParameters()
        {
            AllParametersNames = new String[] { PARAM_JOB, PARAM_PRINTED, PARAM_ACTION, PARAM_NOTE, PARAM_CLOSE };
            PathParametersNames = new String[] { PARAM_JOB };
            // Job is the only name left out here, so the session id is never also sent as a query
            // parameter.
            QueryParametersNames = new String[] { PARAM_PRINTED, PARAM_ACTION, PARAM_NOTE, PARAM_CLOSE };
        }
    }
}
