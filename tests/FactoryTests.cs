using System.IO;
using System.Linq;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.PageModels;
using Xamarin.Essentials;
using Xunit;

namespace BELMEZA.Scan.Tests
{
    /// <summary>The PC program over Bluetooth (cBt and the stand-in PC on loopback).</summary>
    public class FactoryTests
    {
        [Fact]
        public void APcIsPickedTestedAndSaved()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness("1\ny\n").Start();
            Harness.ListPairedPc(server);
            var preferences = harness.Open<PreferencesPageModel>("Preferences");

            Harness.Ui(() => preferences.BT_SelectDevice.Execute(null));
            Harness.Until(() => preferences.BtDeviceName == "BELMEZA-PC07");
            Harness.Ui(() => preferences.BT_TestDevice.Execute(null));
            Harness.Until(() => Preferences.Get("BtDeviceAddress", "0", "BELMEZA.scan") == "1a2b3c4d5e6f");
            Assert.Contains("Program: BELMEZA Factory\nVersion: 5.4.0\nMachine: BELMEZA-PC07\nUser: werk\nInterface: 3.00", harness.Shown.Replace("\r", ""));
        }

        [Fact]
        public void AContainerBecomesAPackageIntoWhichProductsArePackedThenItIsClosedAndPrinted()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness().Start();
            Harness.PairPc(server);
            var qualityControl = harness.Open<QualityControlPageModel>("Quality control");

            qualityControl.ItemBarcode = "FC-01";
            Harness.Ui(() => qualityControl.CodeEnteredManual.Execute(null));
            Harness.Until(() => harness.Top is FacContainerPageModel);
            var container = (FacContainerPageModel)harness.Top;
            Assert.Equal("FC-01", container.ContainerName);

            Harness.Ui(() => container.ContainerToPackageCommand.Execute(null));
            Harness.Until(() => harness.Top is FacPackagePageModel);
            var package = (FacPackagePageModel)harness.Top;
            Assert.Equal("FC-01-P02", package.PackageName);

            harness.Scan(package, "SN-1001");
            Harness.Until(() => package.FacProducts.Count == 1);
            // New products are packed with the default action chosen on the page.
            var defaultAction = Harness.View<Xamarin.Forms.Picker>(package.CurrentPage);
            Harness.Ui(() => defaultAction.SelectedIndex = defaultAction.Items.IndexOf("Stored"));
            harness.Scan(package, "SN-1003", "Yes\n");
            Harness.Until(() => package.FacProducts.Count == 2);
            Assert.Equal(new[] { FacProductStatusT.Checked, FacProductStatusT.Stored }, server.Data.factory.products.Where(p => p.facPackageName == "FC-01-P02").Select(p => p.status));
            Assert.Contains("SN-1003 has status Q2. Pack it anyway?", harness.Shown);
            harness.Scan(package, "SN-2001", "\n");
            Harness.Until(() => harness.Shown.Contains("SN-2001 belongs to project P-200"));
            Assert.Equal(new[] { "SN-1001", "SN-1003" }, server.Data.factory.products.Where(p => p.facPackageName == "FC-01-P02").Select(p => p.facProductName));

            Harness.Ui(() => package.ClosePackageCommand.Execute(null));
            Harness.Until(() => server.Data.factory.packages.Single(p => p.facPackageName == "FC-01-P02").closed);
            Harness.Ui(() => package.PrintPackageLabelCommand.Execute(null));
            Harness.Until(() => server.Data.factory.printed.Contains("FC-01-P02"));
        }

        [Fact]
        public void AProductsStatusDescriptionAndPhotoReachThePc()
        {
            var photo = Path.Combine(Path.GetTempPath(), "belmeza-tests", System.Guid.NewGuid().ToString("N") + ".jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(photo));
            var content = Enumerable.Range(0, 2000).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(photo, content);

            using var server = Harness.StartServer();
            using var harness = new Harness().Start();
            Harness.PairPc(server);
            var qualityControl = harness.Open<QualityControlPageModel>("Quality control");
            qualityControl.ItemBarcode = "XX-9";
            Harness.Ui(() => qualityControl.CodeEnteredManual.Execute(null));
            Harness.Until(() => harness.Shown.Contains("[alert] Unknown code XX-9"));
            qualityControl.ItemBarcode = "SN-1002";
            Harness.Ui(() => qualityControl.CodeEnteredManual.Execute(null));
            Harness.Until(() => harness.Top is FacProductPageModel);
            var product = (FacProductPageModel)harness.Top;
            Assert.Equal("SN-1002", product.FacProductName);

            Harness.Ui(() => product.SetStatusStoredCommand.Execute(null));
            var stored = server.Data.factory.products.Single(p => p.facProductName == "SN-1002");
            Harness.Until(() => stored.status == FacProductStatusT.Stored);

            product.FacProductDescription = "Scratch on the left side";
            Harness.Ui(() => product.TxtDescriptionCompleted.Execute(null));
            Harness.Until(() => stored.facProductDescription == "Scratch on the left side");

            harness.Person(photo + "\n");
            Harness.Ui(() => product.TakePhotoCommand.Execute(null));
            Harness.Until(() => server.Data.uploads.Count == 1);
            Assert.Equal(content, File.ReadAllBytes(server.Data.uploads.Single().path));
        }
    }
}
