// Stands in for the sign-in control's helpers (Obnevio.LoginWinFormsUserControl.LoginHelper).
using System.Configuration;

namespace Obnevio.LoginWinFormsUserControl
{
    public static class LoginHelper
    {
        /// <summary>The cloud's host name: the appSetting "CloudDomain", else this machine.</summary>
        public static string GetCloudDomain()
        {
            return ConfigurationManager.AppSettings["CloudDomain"] ?? "127.0.0.1";
        }
    }
}
