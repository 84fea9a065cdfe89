/*
 * Boots the phone host in a new temporary data directory and checks that the first screen shows
 * the login and demo buttons and the logo. The `Device` collection runs these tests one at a time
 * because the phone changes process-wide state.
 */
using System;
using System.IO;
using AndroidHost;
using Xunit;

namespace BradaRio.Tests
{
    /// <summary>The booted phone is one per process and changes process-wide state: its tests run alone.</summary>
    [CollectionDefinition("Device", DisableParallelization = true)]
    public class DeviceCollection
    {
    }

    [Collection("Device")]
    public class DeviceStartTests
    {
        [Fact]
        public void BootsFromTheLauncherIntoTheLoginPage()
        {
            // Discards the phone's output so that it does not fill the test log.
            Phone.Out = TextWriter.Null;
            // The `N` format gives 32 hex digits with no dashes, so each run starts from an empty
            // directory.
            Phone.Start(Path.Combine(Path.GetTempPath(), "bradario-device-" + Guid.NewGuid().ToString("N")));

            // The screen text shows buttons uppercased between parentheses, so "Login" is matched
            // as "(LOGIN)".
            string login = $"({Translations.Translations.Login.ToUpperInvariant()})";
            string screen = Phone.WaitFor(login).Text;

            Assert.Contains(login, screen);
            Assert.Contains($"({Translations.Translations.Demo.ToUpperInvariant()})", screen);
            Assert.Contains("Image bradariologoWhite.png", screen);
        }
    }
}
