using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BELMEZA.Scan.GoodsIn.PageModels;
using BELMEZA.Scan.LoadControl.PageModels;
using BELMEZA.Scan.PageModels;
using Xamarin.Essentials;
using Xunit;

namespace BELMEZA.Scan.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// Returns the path of the nth document shown, counting from zero, taken from the "[pdf
        /// viewer] &lt;path&gt;" lines in the console text so far; Regex.Matches throws if fewer
        /// than nth + 1 have appeared.
        /// </summary>
        static string Opened(Harness harness, int nth) => Regex.Matches(harness.Shown, @"\[pdf viewer\] (\S+)")[nth].Groups[1].Value;

        [Fact]
        public void ATransportsDocumentIsDownloadedOpenedAndTakenFromTheCacheUntilItChanges()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness().Start();
            Harness.UseServer(server);
            var loadControl = LoadControlTests.FetchTransport(harness, "T-1001");
            var original = File.ReadAllBytes(server.Data.FilePath("files/T-1001-delivery-note.pdf"));

            // This first answer chooses by the document's title, while the later rounds answer
            // with its list number 1.
            harness.Person("Delivery note T-1001\n");
            Harness.Ui(() => loadControl.LoadDocuments.Execute(null));
            Harness.Until(() => harness.Shown.Contains("[pdf viewer]"));
            Assert.Contains("  1. Delivery note T-1001\n  2. Loading list T-1001\n", harness.Shown.Replace("\r", ""));
            Assert.Equal(original, File.ReadAllBytes(Opened(harness, 0)));

            // The cached copy is used while the server's hash is unchanged.
            var cached = Directory.GetFiles(FileSystem.CacheDirectory, "T-1001-delivery-note.pdf", SearchOption.AllDirectories).Single();
            // Overwriting the cached file makes the next opening show whether the cache was read
            // instead of the server.
            File.WriteAllText(cached, "cached copy");
            harness.Person("1\n");
            Harness.Ui(() => loadControl.LoadDocuments.Execute(null));
            Harness.Until(() => Regex.Matches(harness.Shown, @"\[pdf viewer\]").Count == 2);
            Assert.Equal("cached copy", File.ReadAllText(Opened(harness, 1)));

            // A changed document on the server is fetched again.
            server.Data.links.First().file = "files/T-1001-loading-list.pdf";
            harness.Person("1\n");
            Harness.Ui(() => loadControl.LoadDocuments.Execute(null));
            Harness.Until(() => Regex.Matches(harness.Shown, @"\[pdf viewer\]").Count == 3);
            Assert.Equal(File.ReadAllBytes(server.Data.FilePath("files/T-1001-loading-list.pdf")), File.ReadAllBytes(Opened(harness, 2)));

            LoadControlTests.Fetch(loadControl, "T-1002");
            harness.Person("\n");
            Harness.Ui(() => loadControl.LoadDocuments.Execute(null));
            Harness.Until(() => harness.Shown.Contains("There are no documents for WhTransport T-1002."));
        }

        [Fact]
        public void TheProfileListBringsItsLogosIntoTheCache()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness("\n").Start();
            Harness.UseServer(server);
            var welcome = (WelcomePageModel)harness.Top;
            Harness.Ui(() => welcome.SelectProfileCommand.Execute(null));
            var logo = Path.Combine(FileSystem.CacheDirectory, "ScannerProfile_1", "logo.png");
            // The .hash file is waited for before the cached logo's bytes are compared with
            // profile-wh.png.
            Harness.Until(() => File.Exists(logo + ".hash"));
            Assert.Equal(File.ReadAllBytes(server.Data.FilePath("files/profile-wh.png")), File.ReadAllBytes(logo));
        }

        [Fact]
        public void AnUploadWithWarningsOffersItsReport()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness().Start();
            Harness.UseServer(server);
            var goodsIn = harness.Open<GoodsInPageModel>("Goods in");
            Harness.Until(() => goodsIn.SelectedTransport != null && goodsIn.SelectedPurchaseDocument != null);
            goodsIn.ScannerCode = "P-100";
            Harness.Ui(() => goodsIn.EntryCodeReturnCommand.Execute(null));
            Harness.Until(() => goodsIn.SelectedProject?.Code == "P-100");
            Harness.Ui(() => goodsIn.StartBlackBoxPageCommand.Execute(null));
            Harness.Until(() => harness.Top is CreateBlackBoxPageModel);
            var create = (CreateBlackBoxPageModel)harness.Top;
            create.BlackBoxPackageCode = "LP-4001";
            Harness.Ui(() => create.CreateBlackBoxCommand.Execute(null));
            Harness.Until(() => goodsIn.CntChangesText == "1 changes");

            // The y is the console answer for the upload, and the test then expects the warning
            // text for LP-4001 inside the opened report.
            harness.Person("y\n");
            Harness.Ui(() => goodsIn.UploadCommand.Execute(null));
            Harness.Until(() => harness.Shown.Contains("[pdf viewer]"));
            Assert.Contains("Uploaded with warnings", harness.Shown);
            Assert.Contains("LP-4001: the package code is already in use", File.ReadAllText(Opened(harness, 0)));
        }
    }
}
