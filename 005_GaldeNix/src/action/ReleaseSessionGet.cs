/*
 * Fetches one release session by its id with a GET request, placing the id in the URL path after
 * the "/" suffix. On a successful response it keeps the decoded job release and lists its files as
 * one flat list.
 */
using System;
using System.Collections.Generic;
using GaldeNix.data.jobrelease;

namespace GaldeNix.action
{
    public class ReleaseSessionGet : ReleaseAction
    {
        public const String RELATIVEURL = "/";

        public const String PARAM_JOB = "job";

        public String SessionId { get { return this.getParameter(PARAM_JOB); } set { this.setParameter(PARAM_JOB, value); } }

        public JobRelease JobRelease { get; set; }

        public ReleaseSessionGet()
            : base("GET", RELATIVEURL)
        {
            // Placeholder text until a real id is set. Because setParameter ignores null values,
            // ReleaseSessionGet(null) sends this text as the path value.
            this.setParameter(PARAM_JOB, "Mandatory: session id");
        }

        public ReleaseSessionGet(String sessionid)
            : this()
        {
            this.SessionId = sessionid;
        }

        protected override void EvaluateResponse()
        {
            // Only HTTP 200 or 201 with status code 0 passes. Otherwise JobRelease is left as it
            // was, which is null on a new instance.
            if (this.IsSuccessfulRequest)
            {
                this.JobRelease = this.ReceivedReleaseAPIResponse.Body.Jobrelease;
            }
        }

        /// <summary>
        /// The id goes only in the path and there are no query parameters, so QueryParameters is
        /// empty.
        /// </summary>
        protected override void SetupParameters()
        {
            //Hard code
            this.AllParametersNames = new String[] { PARAM_JOB };
            
            //Hard code
            this.PathParametersNames = new String[] { PARAM_JOB };

            //Hard code
            this.QueryParametersNames = new String[] { };
        }

        public List<JobReleaseDocumentFile> Files
        {
            get
            {
                // Returns null, not an empty list, when there is no release or no document list.
                if (this.JobRelease == null || this.JobRelease.Documents == null || this.JobRelease.Documents.Document == null) return null;

                List<JobReleaseDocumentFile> files = new List<JobReleaseDocumentFile>();
                // Files keep document order, then file order; documents holding 2 and 3 files give
                // 5 entries.
                foreach (JobReleaseDocument doc in this.JobRelease.Documents.Document)
                    foreach (JobReleaseDocumentFile file in doc.Files.File)
                        files.Add(file);

                return files;
            }
        }
    }
}
