/*
 * Runs the app's Bluetooth link to a PC program over loopback TCP endpoints that are listed as
 * paired devices. The server from StartServer answers as the PC in most steps, and PairedTestPc
 * lets a test answer byte by byte instead. The tests pick and test a PC and check that its address
 * is saved. They also walk quality control from a container to a packed, closed and printed
 * package, and from a product to its status, description and uploaded photo. Each effect is
 * awaited with Harness.Until, on the pages or in server.Data.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.PageModels;
using Xamarin.Essentials;
using Xunit;

namespace BELMEZA.Scan.Tests
{
    /// <summary>The PC program over Bluetooth (cBt and the stand-in PC on loopback).</summary>
    public class FactoryTests
    {
        /// <summary>A PC on a loopback port, played by the test, as the only paired device.</summary>
        static TcpListener PairedTestPc(string name)
        {
            var pc = new TcpListener(IPAddress.Loopback, 0);
            pc.Start();
            Harness.ListPairedDevice(name, "0a0b0c0d0e0f", pc.LocalEndpoint.ToString());
            return pc;
        }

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
            // The address is read from the BELMEZA.scan store, which the Preferences stub keeps as
            // a JSON file under shared_prefs in the app data folder. While the key is absent the
            // default "0" comes back, so the wait lasts until the app saves the tested PC.
            Harness.Until(() => Preferences.Get("BtDeviceAddress", "0", "BELMEZA.scan") == "1a2b3c4d5e6f");
            Assert.Contains("Program: BELMEZA Factory\nVersion: 5.4.0\nMachine: BELMEZA-PC07\nUser: werk\nInterface: 3.00", harness.Shown.Replace("\r", ""));

            // A PC whose reply header arrives in two parts is understood all the same.
            var slowPc = PairedTestPc("SLOW-PC");
            var answering = Task.Run(() =>
            {
                using var client = slowPc.AcceptTcpClient();
                // NoDelay sends each Write at once instead of letting Nagle's algorithm merge
                // them, so the 4-byte command really arrives before the 4-byte length.
                client.NoDelay = true;
                var stream = client.GetStream();
                // Reads the app's 8-byte request, the same size as the reply header of a 4-byte
                // command and a 4-byte length.
                stream.ReadExactly(new byte[8]);
                var body = Encoding.UTF8.GetBytes("{\"programName\":\"Slow PC\"}");
                stream.Write(BitConverter.GetBytes((int)BTSCommand.getDwProject));
                // The pause splits the reply header, so the app holds the command for 300 ms
                // before the length follows: 25, for the 25-byte JSON body.
                Thread.Sleep(300);
                stream.Write(BitConverter.GetBytes(body.Length));
                stream.Write(body);
                // The app's next 8-byte message ends this task, and answering.Wait below fails the
                // test if that message does not come within 10 s.
                stream.ReadExactly(new byte[8]);
            });
            harness.Person("1\n\n");
            Harness.Ui(() => preferences.BT_SelectDevice.Execute(null));
            Harness.Until(() => preferences.BtDeviceName == "SLOW-PC");
            Harness.Ui(() => preferences.BT_TestDevice.Execute(null));
            Harness.Until(() => harness.Shown.Contains("Program: Slow PC"));
            Assert.True(answering.Wait(10000));
            slowPc.Stop();

            // A device that does not answer the greeting of the Bluetooth test page leaves the app usable.
            var silentPc = PairedTestPc("SILENT-PC");
            Harness.Ui(() => preferences.ShowBTPage.Execute(null));
            Harness.Until(() => harness.Top is BTPageModel);
            var btPage = (BTPageModel)harness.Top;
            harness.Person("1\n");
            // The silent listener never accepts, so no reply comes. ScanDevices must still return
            // within 10 s, and a following empty UI call must run too, which shows the UI thread
            // was not left blocked.
            Assert.True(Task.Run(() => Harness.Ui(() => btPage.ScanDevices.Execute(null))).Wait(10000));
            Assert.True(Task.Run(() => Harness.Ui(() => { })).Wait(10000));
            // Closes the app's Bluetooth connection through the IBt instance registered in
            // FreshIOC, then stops the silent listener.
            FreshMvvm.FreshIOC.Container.Resolve<BELMEZA.Scan.Bluetooth.IBt>().closeConnection();
            silentPc.Stop();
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
            // After "change container", a typed container is loaded and entry and scanner are off again.
            Harness.Ui(() => container.ChangeContainerCommand.Execute(null));
            Assert.True(container.EntryContainerEnabled);
            Harness.Ui(() => container.EntryContainerNameReturnCommand.Execute(null));
            Harness.Until(() => !container.EntryContainerEnabled);

            Harness.Ui(() => container.ContainerToPackageCommand.Execute(null));
            Harness.Until(() => harness.Top is FacPackagePageModel);
            var package = (FacPackagePageModel)harness.Top;
            Assert.Equal("FC-01-P02", package.PackageName);

            harness.Scan(package, "SN-1001");
            Harness.Until(() => package.FacProducts.Count == 1);
            // New products are packed with the default action chosen on the page.
            var defaultAction = Harness.View<Xamarin.Forms.Picker>(package.CurrentPage);
            // The page's Picker is set from the UI thread. SN-1001 was packed before this and
            // keeps Checked, while SN-1003 gets Stored, as the status assertion shows.
            Harness.Ui(() => defaultAction.SelectedIndex = defaultAction.Items.IndexOf("Stored"));
            // Yes answers the question about SN-1003's status Q2, so it is packed.
            harness.Scan(package, "SN-1003", "Yes\n");
            Harness.Until(() => package.FacProducts.Count == 2);
            Assert.Equal(new[] { FacProductStatusT.Checked, FacProductStatusT.Stored }, server.Data.factory.products.Where(p => p.facPackageName == "FC-01-P02").Select(p => p.status));
            Assert.Contains("SN-1003 has status Q2. Pack it anyway?", harness.Shown);
            // An empty console answer is given for SN-2001, which belongs to another project, and
            // afterwards the package still holds only SN-1001 and SN-1003.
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
            // 2000 bytes counting 0 to 255 and wrapping (index 256 gives 0), so a truncated or
            // reordered upload fails the byte comparison.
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

            // The typed path replaces the camera: the MediaPicker stub reads it from the console
            // and returns that file.
            harness.Person(photo + "\n");
            Harness.Ui(() => product.TakePhotoCommand.Execute(null));
            Harness.Until(() => server.Data.uploads.Count == 1);
            Assert.Equal(content, File.ReadAllBytes(server.Data.uploads.Single().path));
            // The photo's copy in the app's folder goes once it is sent.
            Harness.Until(() => !File.Exists(Path.Combine(FileSystem.AppDataDirectory, Path.GetFileName(photo))));
        }
    }
}
