using System;

namespace GaldeNix.action
{
    /// <summary>
    /// GET to "/auth/station/" with no parameters. Because EvaluateResponse is empty, the result is
    /// read only from IsSuccessfulRequest and the status fields.
    /// </summary>
    public class StationCheckStatus : ReleaseAction
    {
        public const String RELATIVEURL = "/auth/station/";

        public StationCheckStatus()
            : base("GET", RELATIVEURL)
        {
        }

        protected override void EvaluateResponse()
        {
        }

        protected override void SetupParameters()
        {
            //Hard code. Parameters that have to be rendered in the request, in which order
            this.AllParametersNames = new String[] { };
            
            //Hard code. Subset of parameters that also have to be rendered in the path of the url, in the rendering order
            this.PathParametersNames = new String[] { };

            //Hard code. Subset of parameters that also have to be rendered in the query of the url
            this.QueryParametersNames = new String[] { };
        }
    }
}
