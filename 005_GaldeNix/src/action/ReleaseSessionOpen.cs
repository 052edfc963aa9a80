using System;
using System.Collections.Generic;
using GaldeNix.data.jobrelease;

namespace GaldeNix.action
{
    /// <summary>
    /// GET to "/job/open/" with code, user and timestamp in the query. Names with no value are left
    /// out of the url.
    /// </summary>
    public  class ReleaseSessionOpen : ReleaseAction
    {
        public const String RELATIVEURL = "/job/open/";

        public const String PARAM_CODE = "code";
        public const String PARAM_USER = "user";
        public const String PARAM_TIMESTAMP = "timestamp";

        public String ReleaseCode { get { return this.getParameter(PARAM_CODE); } set { this.setParameter(PARAM_CODE, value); } }
        public String User { get { return this.getParameter(PARAM_USER); } set { this.setParameter(PARAM_USER, value); } }
        public String Timestamp { get { return this.getParameter(PARAM_TIMESTAMP); } set { this.setParameter(PARAM_TIMESTAMP, value); } }

        public JobRelease JobRelease { get; set; }

        public ReleaseSessionOpen()
            : base("GET", RELATIVEURL)
        {
            // Only the code starts with a value, a descriptive text. With the parameterless
            // constructor, user and timestamp are never set and so are not sent.
            setParameter(PARAM_CODE, "Mandatory: job release code");
        }

        public ReleaseSessionOpen(String code)
            : this()
        {
            this.ReleaseCode = code;
            // Local time in round-trip "o" format, which includes fractional seconds and the UTC
            // offset. The invariant culture keeps the text the same on every machine.
            this.Timestamp = DateTime.Now.ToString("o", System.Globalization.CultureInfo.InvariantCulture);
        }

        public ReleaseSessionOpen(String code, String user)
            : this(code)
        {
            // setParameter ignores null, so a null user leaves the parameter out of the query.
            this.User = user;
        }

        protected override void EvaluateResponse()
        {
            if (this.IsSuccessfulRequest)
            {
                this.JobRelease = this.ReceivedReleaseAPIResponse.Body.Jobrelease;
            }
        }

        protected override void SetupParameters()
        {
            //Hard code. Parameters that have to be rendered in the request, in which order
            this.AllParametersNames = new String[] { PARAM_CODE, PARAM_USER, PARAM_TIMESTAMP };
            
            //Hard code. Subset of parameters that also have to be rendered in the path of the url, in the rendering order
            this.PathParametersNames = new String[] { };

            //Hard code. Subset of parameters that also have to be rendered in the query of the url
            this.QueryParametersNames = new String[] { PARAM_CODE, PARAM_USER, PARAM_TIMESTAMP };
        }

        public List<JobReleaseDocumentFile> Files 
        { 
            get 
            {
                // Null when there is no job release or no document list. A document whose Files is
                // null makes this throw NullReferenceException. Each read builds a new flat list
                // in document order.
                if (this.JobRelease == null || this.JobRelease.Documents == null || this.JobRelease.Documents.Document == null) return null;

                List<JobReleaseDocumentFile> files = new List<JobReleaseDocumentFile>();
                foreach (JobReleaseDocument doc in this.JobRelease.Documents.Document)
                    foreach (JobReleaseDocumentFile file in doc.Files.File)
                        files.Add(file);

                return files;
            } 
        }
    }
}
