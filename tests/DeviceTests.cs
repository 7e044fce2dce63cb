/*
 * Drives the built Android device console as a separate dotnet process, feeding it commands on
 * standard input and matching its printed screen dumps against expected text. Run starts the
 * process with a fresh data directory and the server fixture's URL in its environment, then
 * returns everything printed once input is closed. After slices that output from a given command
 * onward, so assertions see only the screens that followed that command and not earlier ones.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Soltanix.Tests
{
    /// <summary>The app from its launcher activity on the device console, against the backend stand-in.</summary>
    [Collection("Mvx")]
    public class DeviceTests
    {
        /// <summary>
        /// Fixture that supplies the server URL for every Run call made by these tests.
        /// </summary>
        private readonly ServerFixture _server;

        public DeviceTests(ServerFixture server)
        {
            _server = server;
        }

        /// <summary>Runs the device console as a new user with the commands, one a line; returns what it printed.</summary>
        public static string Run(ServerFixture server, string commands, string options = "")
        {
            var dir = AppContext.BaseDirectory;
            // Cuts the test binary's path at its first tests directory segment to get the
            // repository root, so the path must contain that segment.
            var root = dir.Substring(0, dir.IndexOf(Path.DirectorySeparatorChar + "tests" + Path.DirectorySeparatorChar, StringComparison.Ordinal));
            var device = Path.Combine(root, "stubs", "Android", "Device", "bin", "Debug", "net10.0", "Device.dll");
            // A GUID-named folder per run lets each run start as a new user with no stored state.
            // It is deleted after the process exits.
            var data = Path.Combine(Path.GetTempPath(), "soltanix-device-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet", string.Format("\"{0}\" --clear --settle 1000 --data \"{1}\" {2}", device, data, options))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            // Both the API and the OAuth endpoints point at the same fixture server, with OAuth
            // under the oauth/ path.
            start.Environment["SOLTANIX_API_URL"] = server.Url;
            start.Environment["SOLTANIX_OAUTH_URL"] = server.Url + "oauth/";
            using (var process = Process.Start(start))
            {
                // "; " separators become newlines, so one string holds a command per line, and a
                // trailing quit ends the console. Closing stdin marks the end of input.
                process.StandardInput.Write(commands.Replace("; ", "\n") + "\nquit\n");
                process.StandardInput.Close();
                // Output is read to the end before WaitForExit, so the child never blocks on a
                // full output pipe.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Directory.Delete(data, true);
                return output;
            }
        }

        /// <summary>What was printed from the command on (from its skip+1st run, when it ran more than once).</summary>
        public static string After(string output, string command, int skip = 0)
        {
            // Each pass searches from one past the previous hit, so skip 0 finds the first ">
            // command" and skip 1 the second. If the command is absent, IndexOf gives -1 and
            // Substring throws, which fails the test.
            var at = -1;
            for (var i = 0; i <= skip; i++)
                at = output.IndexOf("> " + command, at + 1, StringComparison.Ordinal);
            return output.Substring(at);
        }

        [Fact]
        public void StartShowsIntroWhoseButtonsOpenLoginRegisterInTheirMode()
        {
            var output = Run(_server, "tap intro_register; back; tap intro_login");
            Assert.StartsWith("== IntroView", output);
            Assert.Contains("TextView #introSliderItem_txtHeader \"Record\"", output);
            Assert.Contains("Button #intro_login \"Log in\"", output);
            // Tapping register opens the login/register screen with Register checked. Back returns
            // to the intro, and tapping login then opens the screen with Login checked.
            Assert.Contains("RadioButton #itemRadioValue_radio \"Register\" [x]", After(output, "tap intro_register"));
            Assert.Contains("== IntroView", After(output, "back"));
            Assert.Contains("RadioButton #itemRadioValue_radio \"Login\" [x]", After(output, "tap intro_login"));
        }

        [Fact]
        public void LoginAndMainScreensClearTheTask()
        {
            var output = Run(_server, "tap intro_login; type loginRegister_email anna@example.com; type loginRegister_password anna-secret; "
                + "tap loginRegister_login; tap mainView_settings; tap settings_logout");
            // A one-entry stack shows that logging in cleared the intro and login screens. Logging
            // out likewise leaves only LoginRegisterView.
            Assert.Contains("== MainView \"soltanix\"   [stack: MainView]", After(output, "tap loginRegister_login"));
            Assert.Contains("[stack: MainView > SettingsView]", After(output, "tap mainView_settings"));
            Assert.Contains("== LoginRegisterView \"soltanix\"   [stack: LoginRegisterView]", After(output, "tap settings_logout"));
        }

        [Fact]
        public void ClosingATabbedScreenFromItsTabReturnsToTheScreenBefore()
        {
            var output = Run(_server, "tap intro_login; type loginRegister_email anna@example.com; type loginRegister_password anna-secret; "
                + "tap loginRegister_login; tap mainView_search; type Search ben; tap search_go; tab users; item userList_users 0; tap userProfile_back");
            // The profile is opened from the users tab inside search, and its back button returns
            // to SearchView rather than leaving the tabbed screen.
            Assert.Contains("[stack: MainView > SearchView > UserProfileView]", After(output, "item userList_users 0"));
            Assert.Contains("== SearchView \"soltanix\"   [stack: MainView > SearchView]", After(output, "tap userProfile_back"));
        }
    }
}
