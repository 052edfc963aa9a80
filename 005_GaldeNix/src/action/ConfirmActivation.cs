using System;

namespace GaldeNix.action
{
    /// <summary>
    /// POST to "/auth/": the acceptance flag is rendered in the url path and the text in the query.
    /// </summary>
    public class ConfirmActivation : ReleaseAction
    {
        public const String RELATIVEURL = "/auth/";

        public const String PARAM_STATION = "station";
        public const String PARAM_TEXT = "text";

        public String Accepted { get { return this.getParameter(PARAM_STATION); } set { this.setParameter(PARAM_STATION, value); } }
        public String Text { get { return this.getParameter(PARAM_TEXT); } set { this.setParameter(PARAM_TEXT, value); } }

        public ConfirmActivation()
            : base("POST", RELATIVEURL)
        {
            // This descriptive text is the initial value of the flag and is sent as it stands
            // unless Accepted is set.
            setParameter(PARAM_STATION, "Mandatory: acceptance flag (0: don´t agree, 1: agree");
            // Optional: text for non-agreement. An empty value is not sent.
            setParameter(PARAM_TEXT, String.Empty);
        }

        public ConfirmActivation(int accepted, String text)
            : this()
        {
            // 1 means agree and 0 means don't agree; the integer is sent as its decimal string,
            // for example "1".
            this.Accepted = accepted.ToString();
            // setParameter ignores null, so a null text keeps the empty initial value.
            this.Text = text;
        }

        protected override void SetupParameters()
        {
            //Hard code. Parameters that have to be rendered in the request, in which order
            this.AllParametersNames = new String[] { PARAM_STATION, PARAM_TEXT };
            
            //Hard code. Subset of parameters that also have to be rendered in the path of the url, in the rendering order
            this.PathParametersNames = new String[] { PARAM_STATION };

            //Hard code. Subset of parameters that also have to be rendered in the query of the url
            this.QueryParametersNames = new String[] { PARAM_TEXT };
        }

        protected override void EvaluateResponse()
        {
        }
    }
}
