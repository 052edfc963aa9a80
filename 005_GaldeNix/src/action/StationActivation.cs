using System;

namespace GaldeNix.action
{
    /// <summary>
    /// PUT to "/auth/" with the activation code in the path. ConfirmActivation uses the same url
    /// and "station" name but with POST.
    /// </summary>
    public class StationActivation : ReleaseAction
    {
        public const String RELATIVEURL = "/auth/";

        public const String PARAM_STATION = "station";

        public String ActivationCode { get { return this.getParameter(PARAM_STATION); } set { this.setParameter(PARAM_STATION, value); } }

        public StationActivation(): base("PUT", RELATIVEURL)
        {
            // This descriptive text is the initial value and is rendered in the path unless
            // ActivationCode is set.
            setParameter(PARAM_STATION, "Mandatory (activation code)");
        }

        public StationActivation(String activationCode) : this()
        {
            this.ActivationCode = activationCode;
        }

        protected override void SetupParameters()
        {
            //Hard code. Parameters that have to be rendered in the request, in which order
            this.AllParametersNames = new String[] { PARAM_STATION };
            
            //Hard code. Subset of parameters that also have to be rendered in the path of the url, in the rendering order
            this.PathParametersNames = new String[] { PARAM_STATION };

            //Hard code. Subset of parameters that also have to be rendered in the query of the url
            this.QueryParametersNames = new String[] {  };
        }

        protected override void EvaluateResponse()
        {
        }
    }
}
