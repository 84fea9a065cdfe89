/*
 * Holds the sign-in host names for a dev and a prod domain, the sign-in policy name, the iOS
 * keychain group and the redirect URI. Most values are fixed strings, while RedirectUri is worked
 * out on every read from the platform that Xamarin.Essentials reports.
 */
using System;

using Xamarin.Essentials;

namespace BradaRio.Services.ADB2CAuthorization
{
    public static class Constants
    {
        public static readonly string domainNameDev = "login.dev.herdauth.example";
        public static readonly string domainNameProd = "login.herdauth.example";
        public static readonly string policySignin = "B2C_1A_MOBILE_SIGNIN";

        static readonly string scheme = "msauth";
        static readonly string androidPackageName = "nl.evvazo.android.bradario";
        static readonly string androidSignatureHash = "YOUR_SIGNATURE_HASH";
        static readonly string iosBundleId = "com.evvazo.bradario";
        public static string hostNameDev => domainNameDev;

        public static string hostNameProd => domainNameProd;

        /// <summary>
        /// The keychain group reuses the iOS bundle id.
        /// </summary>
        static string iosKeychainSecurityGroup => iosBundleId;

        public static string IosKeychainSecurityGroups => iosKeychainSecurityGroup;

        public static string RedirectUri
        {
            get
            {
                // The Android form is the scheme, then the package name as host, then the
                // signature hash as path. The iOS form appends the bundle id to the scheme with
                // host auth. Any other platform gets an empty string.
                if (DeviceInfo.Platform == DevicePlatform.Android)
                    return $"{scheme}://{androidPackageName}/{androidSignatureHash}";

                if (DeviceInfo.Platform == DevicePlatform.iOS)
                    return $"{scheme}.{iosBundleId}://auth";

                return String.Empty;
            }
        }
    }
}
