/*
 * Reads the assembly's informational version once, parses it into a Version and caches it in a
 * static field for later reads.
 */
using System;
using System.Linq;

namespace BradaRio.Utilities
{
    public static class AppVersionUtil
    {
        private static Version _appVersion;
        public static Version AppVersion
        {
            get
            {
                // A value that fails to parse, such as "1.2.3-beta", leaves the cache null, so the
                // attribute lookup and parse repeat on every access.
                return _appVersion ?? (_appVersion = GetAppVersion());
            }
        }

        private static Version GetAppVersion()
        {
            var assembly = (typeof(AppVersionUtil)).Assembly;
            var attribute = (System.Reflection.AssemblyInformationalVersionAttribute)assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false).FirstOrDefault();

            Version.TryParse(attribute.InformationalVersion, out Version appVersion);
            return appVersion;
        }
    }
}
