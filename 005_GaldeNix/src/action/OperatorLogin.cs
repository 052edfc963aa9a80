using System;

namespace GaldeNix.action
{
    /// <summary>
    /// POST to "/auth/login/". The operator session comes back as a cookie, not in the response
    /// body.
    /// </summary>
    public class OperatorLogin: ReleaseAction
    {
        public const String RELATIVEURL = "/auth/login/";

        public const String PARAM_EMAIL = "email";
        public const String PARAM_PASSWORD = "password";
        public const String PARAM_ACTIVATION = "activation";

        public OperatorLogin()
            : base("POST", RELATIVEURL)
        {
            // These descriptive texts are the initial values and are sent as they stand unless
            // EMail and Password are set.
            setParameter(PARAM_EMAIL, "Mandatory: e-mail (login user)");
            setParameter(PARAM_PASSWORD, "Mandatory: password");
            // Optional: activation code. An empty value is not sent.
            setParameter(PARAM_ACTIVATION, String.Empty);
        }

        /// <summary>
        /// Setting any of these properties to null keeps the previous value, because setParameter
        /// ignores null.
        /// </summary>
        public string EMail { get { return this.getParameter(PARAM_EMAIL); } set { this.setParameter(PARAM_EMAIL, value); } }
        public string Password { get { return this.getParameter(PARAM_PASSWORD); } set { this.setParameter(PARAM_PASSWORD, value); } }
        public string ActivationCode { get { return this.getParameter(PARAM_ACTIVATION); } set { this.setParameter(PARAM_ACTIVATION, value); } }
        public String SessionID { get; private set; }

        protected override void SetupParameters()
        {
            //Hard code. Parameters that have to be rendered in the request, in which order
            this.AllParametersNames = new String[] { PARAM_EMAIL, PARAM_PASSWORD, PARAM_ACTIVATION };
            
            //Hard code. Subset of parameters that also have to be rendered in the path of the url, in the rendering order
            this.PathParametersNames = new String[] { };

            //Hard code. Subset of parameters that also have to be rendered in the query of the url
            this.QueryParametersNames = new String[] { };

            //Hard code. Subset of parameters sent form-encoded in the request body, so the credentials stay out of the url
            this.BodyParametersNames = new String[] { PARAM_EMAIL, PARAM_PASSWORD, PARAM_ACTIVATION };
        }

        protected override void EvaluateResponse()
        {
            // ParseCookies has already copied the same cookie into OperatorSessionID before this
            // runs. SessionID is null when no cookies came back or the session cookie is missing.
            SessionID = (this.ReceivedCookies != null && this.ReceivedCookies.ContainsKey(COOKIE_OPSESSION)) ? this.ReceivedCookies[COOKIE_OPSESSION] : null;
        }
    }
}
