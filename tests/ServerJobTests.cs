/*
 * Runs the server-facing page models against a started test server and checks results through
 * stored Preferences, popups and the text the harness shows. Each test starts its own server and
 * harness and disposes them at the end. Settings are read back from the "BELMEZA.scan" preference
 * store, the same one the page models write to.
 */
using System.Linq;
using BELMEZA.Scan.LoadControl.PageModels;
using BELMEZA.Scan.PageModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xunit;

namespace BELMEZA.Scan.Tests
{
    /// <summary>Log on, preferences, scan profile, welcome and about, through the real WCF client and the server stand-in.</summary>
    public class ServerJobTests
    {
        /// <summary>
        /// A successful test connection also saves the entered settings. A failed one reports the
        /// logon error.
        /// </summary>
        [Fact]
        public void TestingTheConnectionShowsTheServerThenTheLogonErrorAndSaveStoresTheSettings()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness("y\n\n").Start();
            var preferences = harness.Open<PreferencesPageModel>("Preferences");
            preferences.WcfServerName = server.ServerName;
            preferences.WcfUseHttps = false;
            preferences.WcfUserName = "lager";
            preferences.WcfPassword = "lager1";

            Harness.Ui(() => preferences.Wcf_TestConnection.Execute(null));
            // Waits until the password is stored, which shows the test connection saved the
            // settings.
            Harness.Until(() => Preferences.Get("WcfPassword", null, "BELMEZA.scan") == "lager1");
            Assert.Equal(server.ServerName, Preferences.Get("WcfServerName", null, "BELMEZA.scan"));
            Assert.Contains("Program: DwConnect\nVersion: 8.2.1\nMachine: BELMEZA-SRV01\nUser: lager", harness.Shown.Replace("\r", ""));
            // The default passed is true, so false can only come from the stored setting.
            Assert.False(Preferences.Get("WcfUseHttps", true, "BELMEZA.scan"));
            // The test connection logs off again.
            Harness.Until(() => server.OpenSessions == 0);

            // Reusing the same page model with a bad password leaves every other setting as it
            // was.
            preferences.WcfPassword = "wrong";
            Harness.Ui(() => preferences.Wcf_TestConnection.Execute(null));
            Harness.Until(() => harness.Shown.Contains("wrong user name or password"));
        }

        [Fact]
        public async System.Threading.Tasks.Task APageThatNeedsTheServerAsksForTheLogonAndGoesOnAfterOk()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness().Start();
            // With no stored password, a page that needs the server cannot log on silently, so it
            // has to ask.
            Harness.UseServer(server, password: null);

            harness.Open<TransportPageModel>("Load control");
            // The single popup on the stack is the logon page. Its BindingContext is the
            // LogonPageModel used below.
            Harness.Until(() => PopupNavigation.Instance.PopupStack.Count == 1);
            var logon = (LogonPageModel)PopupNavigation.Instance.PopupStack[0].BindingContext;
            logon.WcfUserName = "lager";
            logon.WcfPassword = "lager1";
            Harness.Ui(() => logon.OKCommand.Execute(null));

            Harness.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
            // The popup's task completes with true after OK, once the logon succeeded and the
            // popup closed.
            Assert.True(await logon.PopupClosedTask);
        }

        [Fact]
        public void AChosenProfileIsStoredAndTheNextRequestReportsTheMissingLicence()
        {
            using var server = Harness.StartServer();
            // The text handed to the harness is what the profile selection receives. "Warehouse"
            // is the first entry listed, hence ScanProfileId 1.
            using var harness = new Harness("Warehouse\n\n").Start();
            Harness.UseServer(server);
            var welcome = (WelcomePageModel)harness.Top;

            Harness.Ui(() => welcome.SelectProfileCommand.Execute(null));
            Harness.Until(() => welcome.ScanProfileName == "Warehouse");
            // The profiles come from the server and are listed with numbers, two spaces in.
            Assert.Contains("  1. Warehouse\n  2. Quality control\n", harness.Shown.Replace("\r", ""));
            Assert.Equal(1, Preferences.Get("ScanProfileId", 0, "BELMEZA.scan"));
            // The feature value from the server is stored alongside the profile. The default of 0
            // makes a missing value fail.
            Assert.Equal(7, Preferences.Get("ActiveFeatures", 0, "BELMEZA.scan"));
            Assert.False(welcome.StartQsPageEnabled);

            harness.Open<TransportPageModel>("Load control");
            // With the chosen profile, opening load control reports the missing licence instead of
            // loading.
            Harness.Until(() => harness.Shown.Contains("has no licence"));
        }

        [Fact]
        public void AboutShowsTheVersionAndThisDevicesId()
        {
            using var harness = new Harness().Start();
            var about = harness.Open<AboutPageModel>("Info");
            // Version is major.minor followed by a numeric build in parentheses.
            Assert.Matches(@"^Version \d+\.\d+ \(build \d+\)$", about.VersionText);
            // The device ID is exactly 16 lowercase hexadecimal digits.
            Assert.Matches("^Device ID: [0-9a-f]{16}$", about.DeviceID);
        }

        [Fact]
        public void TheResetCommandsClearTheirStoreAndDatabase()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness().Start();
            Harness.UseServer(server);
            // Uses the load control tests' helper so that one transport is in the local database
            // before the reset.
            LoadControlTests.FetchTransport(harness, "T-1001");
            var transports = FreshMvvm.FreshIOC.Container.Resolve<ITransportDb>();
            // Result blocks on the database task, and the wait ends once the fetched transport is
            // stored.
            Harness.Until(() => transports.GetAllTransports().Result.Count == 1);

            var preferences = harness.Open<PreferencesPageModel>("Preferences");
            // The reply text is supplied before the reset command runs.
            harness.Person("y\n\n");
            Harness.Ui(() => preferences.ResetLoadControlDbCommand.Execute(null));
            Harness.Until(() => harness.Shown.Contains("Restart the app"));
            // The reset empties the transport database that the same resolved ITransportDb
            // instance still reads.
            Assert.Empty(transports.GetAllTransports().Result);

            Harness.Ui(() => preferences.ResetPreferencesCommand.Execute(null));
            // The server name stored by UseServer is gone, so Get falls back to its null default.
            Assert.Null(Preferences.Get("WcfServerName", null, "BELMEZA.scan"));
        }
    }
}
