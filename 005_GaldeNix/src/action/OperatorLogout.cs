using System;

namespace GaldeNix.action
{
    public class OperatorLogout : ReleaseAction
    {
        public const String RELATIVEURL = "/auth/logout/";

        public const String PARAM_REASON = "reason";

        /// <summary>
        /// POST to "/auth/logout/" with the reason as the only query parameter. Setting Reason to
        /// null keeps "0".
        /// </summary>
        public OperatorLogout() : base("POST", RELATIVEURL)
        {
            // Optional: 0 (default if not present) active logout, 1 window closed
            setParameter(PARAM_REASON, "0");
        }

        public string Reason { get { return this.getParameter(PARAM_REASON); } set { this.setParameter(PARAM_REASON, value); } }

        protected override void SetupParameters()
        {
            //Hard code. Parameters that have to be rendered in the request, in which order
            this.AllParametersNames = new string[] { PARAM_REASON };
            
            //Hard code. Subset of parameters that also have to be rendered in the path of the url, in the rendering order
            this.PathParametersNames = new string[] {};

            //Hard code. Subset of parameters that also have to be rendered in the query of the url
            this.QueryParametersNames = new string[] { PARAM_REASON };
        }

        protected override void EvaluateResponse()
        {
        }
    }
}
