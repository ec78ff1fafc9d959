using System.IO;
using System.Linq;
using BELMEZA.Scan.GoodsIn.PageModels;
using Xamarin.Forms;
using Xunit;

namespace BELMEZA.Scan.Tests
{
    public class GoodsInTests
    {
        static GoodsInPageModel OpenGoodsIn(Harness harness, BelmezaServer.StandInServer server)
        {
            Harness.UseServer(server);
            var goodsIn = harness.Open<GoodsInPageModel>("Goods in");
            Harness.Until(() => goodsIn.SelectedTransport != null && goodsIn.SelectedPurchaseDocument != null);
            return goodsIn;
        }

        /// <summary>Types a code into the page's code entry and waits for what it selects.</summary>
        static void Enter(GoodsInPageModel goodsIn, string code, System.Func<bool> selected)
        {
            goodsIn.ScannerCode = code;
            Harness.Ui(() => goodsIn.EntryCodeReturnCommand.Execute(null));
            Harness.Until(selected);
        }

        [Fact]
        public void ProjectTransportAndPurchaseDocumentAreChosenByListAndByCode()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness("All suppliers\n\n").Start();
            var goodsIn = OpenGoodsIn(harness, server);

            Harness.Ui(() => goodsIn.SelectProjectCommand.Execute(null));
            Harness.Until(() => harness.Top is ProjectSelectGoodsInPageModel selectProject && selectProject.Projects.Count == 2);
            var projects = (ProjectSelectGoodsInPageModel)harness.Top;
            // The tap goes through the named ListView, choosing P-100 out of the two loaded
            // projects.
            Harness.Tap(Harness.Find<ListView>(projects, "LstProjectSelect"), projects.Projects.Single(p => p.Code == "P-100"));
            Harness.Until(() => goodsIn.SelectedProject?.Code == "P-100");

            Harness.Ui(() => goodsIn.SelectPurchaseDocumentCommand.Execute(null));
            Harness.Until(() => harness.Top is PurchaseDocumentSelectPageModel selectDocument && selectDocument.PurchaseDocuments.Count == 2);
            var documents = (PurchaseDocumentSelectPageModel)harness.Top;
            Harness.Tap(Harness.Find<ListView>(documents, "LstPurchaseDocumentSelect"), documents.PurchaseDocuments.Single(d => d.Code == "PO-501"));
            Harness.Until(() => goodsIn.SelectedPurchaseDocument?.Code == "PO-501");

            // Transport and purchase-document codes are both recognised from the one entry, and a
            // typed code replaces the selection made from the list (PO-501 becomes PO-500).
            Enter(goodsIn, "T-1002", () => goodsIn.SelectedTransport?.Code == "T-1002");
            Enter(goodsIn, "PO-500", () => goodsIn.SelectedPurchaseDocument?.Code == "PO-500");

            // Enter is not used here because an unknown code selects nothing, so the alert text is
            // waited for instead.
            goodsIn.ScannerCode = "XX-1";
            Harness.Ui(() => goodsIn.EntryCodeReturnCommand.Execute(null));
            Harness.Until(() => harness.Shown.Contains("[alert] Warning: Unknown code."));
        }

        [Fact]
        public void BlackBoxPackagesAreBookedWithAPhotoAndUploaded()
        {
            // Compression is off without an image size in the profile, so the photo goes up as taken.
            var photo = Harness.ExifRotatedPhoto();

            using var server = Harness.StartServer();
            // The photo path is the console answer read when the photo is taken.
            using var harness = new Harness(photo + "\n").Start();
            var goodsIn = OpenGoodsIn(harness, server);
            Enter(goodsIn, "P-100", () => goodsIn.SelectedProject?.Code == "P-100");
            Enter(goodsIn, "T-1004", () => goodsIn.SelectedTransport?.Code == "T-1004");
            Enter(goodsIn, "PO-500", () => goodsIn.SelectedPurchaseDocument?.Code == "PO-500");

            Harness.Ui(() => goodsIn.StartBlackBoxPageCommand.Execute(null));
            Harness.Until(() => harness.Top is CreateBlackBoxPageModel);
            var create = (CreateBlackBoxPageModel)harness.Top;
            create.BlackBoxPackageCode = "BB-A";
            create.BlackBoxPackage.LeasePackageName = "Doors, damaged crate";
            Harness.Ui(() => create.TakeFotoCommand.Execute(null));
            Harness.Until(() => create.BlackBoxPackage.LogoPath != null);
            // Kept so the test can check later that the photo's folder is gone after the upload.
            var photoFolder = Path.GetDirectoryName(create.BlackBoxPackage.LogoPath);
            // The description Editor and the stackable Switch are changed on the UI thread, and
            // the assertions below expect them as BB-A's description and stackable false.
            Harness.Ui(() =>
            {
                Harness.View<Editor>(create.CurrentPage).Text = "Corner broken";
                Harness.View<Switch>(create.CurrentPage).IsToggled = false;
            });
            Harness.Ui(() => create.CreateBlackBoxCommand.Execute(null));
            // The code is cleared once BB-A is booked, so BB-B is created from the same page, this
            // time without a photo.
            Harness.Until(() => create.BlackBoxPackage.Code == null);
            create.BlackBoxPackageCode = "BB-B";
            Harness.Ui(() => create.CreateBlackBoxCommand.Execute(null));
            Harness.Until(() => goodsIn.CntChangesText == "2 changes");

            // Removing the transport offers to upload the changes first; cancelling keeps it.
            harness.Person("\n");
            Harness.Ui(() => goodsIn.RemoveTransportCommand.Execute(null));
            Assert.Contains("Upload 2 changes?", harness.Shown);
            Assert.Equal("T-1004", goodsIn.SelectedTransport?.Code);

            // Held for a reference comparison: after the upload the page holds a different
            // purchase-document object, or none, while the transport stays T-1004.
            var document = goodsIn.SelectedPurchaseDocument;
            Harness.Ui(() => goodsIn.UploadCommand.Execute(null));
            Harness.Until(() => goodsIn.CntChangesText == "0 changes" && goodsIn.SelectedPurchaseDocument != document);
            Assert.Equal("T-1004", goodsIn.SelectedTransport?.Code);
            Assert.False(Directory.Exists(photoFolder));
            var booked = server.Data.blackBoxes.Select(bb => bb.code).ToList();
            Assert.Equal(new[] { "BB-A", "BB-B" }, booked);
            // Both bookings must carry purchase order master id 500 and sit in lease packages of
            // transport 1004.
            Assert.All(server.Data.blackBoxes, bb => Assert.Equal(500, bb.purchaseOrderMasterId));
            Assert.All(server.Data.blackBoxes, bb => Assert.Equal(1004, server.Data.leasePackages.Single(lp => lp.leasePackageId == bb.leasePackageId).transportId));
            var withPhoto = server.Data.blackBoxes.Single(bb => bb.code == "BB-A");
            Assert.Equal(("Corner broken", false), (withPhoto.description, withPhoto.stackable));
            // The photo upload is found by BB-A's transId and waited for separately. Single then
            // requires it to be the only upload, since BB-B had no photo.
            Harness.Until(() => server.Data.uploads.Any(u => u.item.id == withPhoto.transId));
            Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(server.Data.uploads.Single().path));
        }
    }
}
