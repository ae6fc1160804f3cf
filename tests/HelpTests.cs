using System;
using System.IO;
using System.Linq;
using System.Threading;
using ESRI.ArcGIS.SystemUI;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>The Help menu's commands, as the host creates and clicks them.</summary>
    public class HelpTests
    {
        const string Key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Cyvelio\CyvelioForArcGIS";

        static ICommand command(string progId)
        {
            // The command is built through COM creation by ProgID, the same path the host takes,
            // and only then given its hook.
            var c = (ICommand)Interaction.CreateObject(progId);
            c.OnCreate(TestHost.start());
            return c;
        }

        [Fact]
        public void HelpMenuHoldsItsCommands()
        {
            var menu = (ESRI.ArcGIS.ADF.BaseClasses.BaseMenu)Interaction.CreateObject("Help.HelpMenu");

            Assert.Equal("Help", menu.Caption);
            Assert.Equal(new[] { "Help.ViewHelp", "Help.InitializeLicense", "Help.Debug", "Help.ViewCopyright", "Help.About" },
                menu.Items.Select(i => i.ID));
            // Every item after the first starts a new group; the first is not checked.
            Assert.All(menu.Items.Skip(1), i => Assert.True(i.BeginsGroup));
        }

        [Fact]
        public void StartDbgviewRunsTheDebugViewerFromTheInstallFolder()
        {
            string dir = Path.GetDirectoryName(typeof(HelpTests).Assembly.Location);
            string ran = Path.Combine(dir, "Dbgview.ran");
            // Removing the marker first means a file left by an earlier run cannot make the test
            // pass.
            File.Delete(ran);
            Registry.SetValue(Key, "InstallDir", dir);

            command("Help.Debug").OnClick();

            // The viewer runs as a separate process, so the test polls up to 50 times at 100 ms,
            // about five seconds, for its marker file.
            for (int i = 0; i < 50 && !File.Exists(ran); i++) Thread.Sleep(100);
            Assert.Equal("Dbgview ran", File.ReadAllText(ran).Trim());
        }

        [Fact]
        public void StartDbgviewAndViewCopyrightOnlyLogWhenTheyCannotOpen()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Cyvelio\CyvelioForArcGIS"))
                key.DeleteValue("InstallDir", false);
            string log = TestHost.log(() => command("Help.Debug").OnClick());
            Assert.Contains("Failed to find registry key!", log);

            Registry.SetValue(Key, "InstallDir", TestHost.folder("install"));
            log = TestHost.log(() => command("Help.ViewCopyright").OnClick());
            Assert.Contains("geocapforarcgis_license.rtf", log);
            Assert.Contains("Caught exception", log);
        }

        [Fact]
        public void LoginAboutAndTheLicenceCommandsReachTheirDialogs()
        {
            string err = TestHost.nativeStderr(() =>
            {
                // Each of these four commands reaches a native dialog whose name shows on standard
                // error.
                foreach (var id in new[] { "Help.InitializeLicense", "Help.About", "Help.InstallLicense", "Help.ViewLicense" })
                    command(id).OnClick();
            });

            Assert.Contains("run_tenduke_loginutility", err);
            Assert.Contains("showAbout", err);
            Assert.Contains("License_InstallLicense", err);
            Assert.Contains("License_showLockCode", err);
        }
    }
}
