// Stand-in for ClickOnce's System.Deployment.Application.ApplicationDeployment, which .NET 10
// lacks. Only the members SettingInfra calls. Nothing here is deployed by ClickOnce, so
// IsNetworkDeployed is false and CurrentDeployment, as in ClickOnce, throws when it is not.
using System;

namespace System.Deployment.Application
{
    public class ApplicationDeployment
    {
        private ApplicationDeployment()
        {
        }

        public static bool IsNetworkDeployed
        {
            get { return false; }
        }

        public static ApplicationDeployment CurrentDeployment
        {
            get { throw new InvalidOperationException("Application identity is not set: the program is not deployed by ClickOnce."); }
        }

        public string DataDirectory
        {
            get { return null; }
        }
    }
}
