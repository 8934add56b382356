/*
 * Exposes the service base URL by reading AppConfig on every access.
 */
using DrataFen.Config;

namespace Zalsavex.CallApplication.OutlookAddin.Classes
{
    public static class ApplicationConfig
    {
        public static string BaseUrl
        {
            get
            {
                return AppConfig.zalsavex_base_url;
            }
        }
    }
}
