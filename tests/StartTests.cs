/*
 * Checks start-up: the program's printed menu and its entries, page binding and service sharing in
 * the container, and the start page chosen from a stored preference. The first test runs the
 * program twice on one data directory. The last two build the menu through the harness.
 */
using System.IO;
using System.Linq;
using BELMEZA.Scan.Bluetooth;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.PageModels;
using FreshMvvm;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace BELMEZA.Scan.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStartExamplePrintsTheMenuAndAUserSwitchRemovesAnEntry()
        {
            // A new GUID per run gives each test its own empty data directory.
            var dataDir = Path.Combine(Path.GetTempPath(), "belmeza-tests", System.Guid.NewGuid().ToString("N"));
            var (exitCode, output) = Harness.RunProgram(dataDir, "");
            Assert.Equal(0, exitCode);
            // With no stored settings, every menu entry is listed in this order.
            Assert.Contains("  Welcome\n  Goods in\n  Picking\n  Load control\n  Quality control\n  Preferences\n  Info\n", output.Replace("\r", ""));

            // Points this process's Preferences at the data directory, so the flag set next is the
            // one the second run reads.
            System.Environment.SetEnvironmentVariable("BELMEZA_DATA_DIR", dataDir);
            Preferences.Set("UseTransportPage", false, "BELMEZA.scan");
            (exitCode, output) = Harness.RunProgram(dataDir, "");
            Assert.Equal(0, exitCode);
            // With UseTransportPage false, only the Load control entry is left out. The other
            // entries stay.
            Assert.DoesNotContain("Load control", output);
            Assert.Contains("Quality control", output);
        }

        [Fact]
        public void MenuPagesAreBoundAfterInitAndServicesAreSharedPerRegistration()
        {
            using var harness = new Harness().Start();

            // Init fills the page model's toolbar (the camera scanner's "Scan") before the page is
            // bound, and the page shows it.
            var qualityControl = (NavigationPage)harness.Menu.Pages["Quality control"];
            Assert.Contains(qualityControl.CurrentPage.ToolbarItems, item => item.Text == "Scan");
            Assert.IsType<QualityControlPageModel>(qualityControl.CurrentPage.BindingContext);

            // Resolving twice gives the same instance, so the Bluetooth service is registered as a
            // single shared object.
            Assert.Same(FreshIOC.Container.Resolve<IBt>(), FreshIOC.Container.Resolve<IBt>());
            // The dialog interface resolves to the Acr.UserDialogs singleton itself.
            Assert.Same(Acr.UserDialogs.UserDialogs.Instance, FreshIOC.Container.Resolve<IDwUserDialogs>());
            // Without a stored start page, the detail page is Welcome.
            Assert.Equal("Welcome", harness.Menu.Detail.Title);
        }

        [Fact]
        public void TheStoredStartPageIsShownAtStart()
        {
            using var harness = new Harness();
            // The preference is set before Start, because the start page is chosen when the
            // harness starts.
            Preferences.Set("startPageModelName", "QualityControlPageModel", "BELMEZA.scan");
            harness.Start();
            Harness.Until(() => harness.Menu.Detail.Title == "Quality control");
        }
    }
}
