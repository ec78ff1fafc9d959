using System.Linq;
using BELMEZA.Scan.Picking.PageModels;
using Xamarin.Forms;
using Xunit;

namespace BELMEZA.Scan.Tests
{
    public class PickingTests
    {
        static void Enter(PickPageModel pick, string code, System.Func<bool> selected)
        {
            pick.ScannerCode = code;
            pick.EntryCodeReturnCommand.Execute(null);
            Harness.Until(selected);
        }

        /// <summary>Project by code, pick request from the list, transport by code.</summary>
        static PickPageModel ChooseSelection(Harness harness)
        {
            var pick = harness.Open<PickPageModel>("Picking");
            Harness.Until(() => pick.SelectedProject != null && pick.SelectedPickRequest != null);
            Enter(pick, "P-100", () => pick.SelectedProject?.Code == "P-100");

            pick.SelectPickRequestCommand.Execute(null);
            Harness.Until(() => harness.Top is TransportSelectPageModel select && select.Transports.Any(t => t.Code == "PR-1003"));
            var requests = (TransportSelectPageModel)harness.Top;
            Harness.Tap(Harness.Find<ListView>(requests, "LstTransportSelect"), requests.Transports.Single(t => t.Code == "PR-1003"));
            Harness.Until(() => pick.SelectedPickRequest?.Code == "PR-1003");

            Enter(pick, "T-1001", () => pick.SelectedTransport?.Code == "T-1001");
            return pick;
        }

        [Fact]
        public void ProjectPickRequestAndTransportAreChosenAndAnUnknownCodeGivesItsMessage()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness().Start();
            Harness.UseServer(server);
            var pick = ChooseSelection(harness);
            Assert.Equal(2, pick.SelectedPickRequest?.CntMaterial);

            harness.Person("\n");
            pick.ScannerCode = "XX-1";
            pick.EntryCodeReturnCommand.Execute(null);
            Harness.Until(() => harness.Shown.Contains("[alert] Error: Unknown code."));
        }

        [Fact]
        public void MaterialIsPickedIntoANewPackageAndANewColloAndUploaded()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness().Start();
            Harness.UseServer(server);
            var pick = ChooseSelection(harness);

            pick.SelectColloCommand.Execute(null);
            Harness.Until(() => harness.Top is ColloSelectPageModel);
            ((ColloSelectPageModel)harness.Top).CreateColloCommand.Execute(null);
            Harness.Until(() => harness.Top is CreateColloPageModel createCollo && createCollo.ColloTypes.Count == 2);
            var newCollo = (CreateColloPageModel)harness.Top;
            newCollo.CurrentColloType = newCollo.ColloTypes.Single(ct => ct.ColloTypeCode == "CT-BOX");
            newCollo.NewColloCode = "C-NEW";
            newCollo.CreateColloCommand.Execute(null);
            Harness.Until(() => pick.SelectedCollo?.Code == "C-NEW");

            pick.SelectLeasePackageCommand.Execute(null);
            Harness.Until(() => harness.Top is LeasePackageSelectPageModel);
            ((LeasePackageSelectPageModel)harness.Top).CreatePackageCommand.Execute(null);
            Harness.Until(() => harness.Top is CreateLeasePackagePageModel createPackage && createPackage.PackagingProducts.Count == 2);
            var newPackage = (CreateLeasePackagePageModel)harness.Top;
            newPackage.CurrentPackagingProduct = newPackage.PackagingProducts.Single(pp => pp.ProductCode == "PAL-EU");
            newPackage.NewLeasePackageCode = "LP-NEW";
            newPackage.CreateLeasePackageCommand.Execute(null);
            Harness.Until(() => pick.SelectedLeasePackage?.Code == "LP-NEW");
            Assert.True(pick.SelectedLeasePackage?.Id < 0);

            pick.EditPickRequestCommand.Execute(null);
            Harness.Until(() => harness.Top is PickRequestPageModel pickRequest && pickRequest.TransportProducts.Count == 2);
            var pickRequest = (PickRequestPageModel)harness.Top;
            pickRequest.TransportProductTappedCommand.Execute(pickRequest.TransportProducts.Single(tp => tp.ProductCode == "D-900"));
            Harness.Until(() => harness.Top is MaterialPageModel material && material.CurrentMaterial?.ProductCode == "D-900");
            var material = (MaterialPageModel)harness.Top;
            material.AllCommand.Execute(null);
            Assert.Equal(12, material.AddCnt);
            material.AddCommand.Execute(null);
            Harness.Until(() => material.CurrentMaterial.Cnt == 0 && pick.CntChangesText == "3 changes");

            pick.UploadCommand.Execute(null);
            Harness.Until(() => pick.CntChangesText == "0 changes" && pick.SelectedLeasePackage?.Id > 0);
            var package = server.Data.leasePackages.Single(lp => lp.code == "LP-NEW");
            var collo = server.Data.colli.Single(c => c.code == "C-NEW");
            Assert.Equal(package.leasePackageId, pick.SelectedLeasePackage?.Id);
            Assert.Equal(collo.colliId, package.colliId);
            Assert.Equal(12, package.material.Single(m => m.productCode == "D-900").cnt);
            Assert.DoesNotContain(server.Data.transports.Single(t => t.transportCode == "PR-1003").material, m => m.productCode == "D-900");
        }

        [Fact]
        public void APackageIsMovedAnotherUnpackedAndDismissingTheChangesAsksFirst()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness().Start();
            Harness.UseServer(server);
            var pick = ChooseSelection(harness);
            pick.EditPickRequestCommand.Execute(null);
            Harness.Until(() => harness.Top is PickRequestPageModel pickRequest && pickRequest.LeasePackages.Count == 2 && pickRequest.TransportProducts.Count == 2);
            var pickRequest = (PickRequestPageModel)harness.Top;

            harness.Person("Assign to transport\n");
            pickRequest.LeasePackageTappedCommand.Execute(pickRequest.LeasePackages.Single(lp => lp.Code == "LP-4002"));
            Harness.Until(() => pick.CntChangesText == "1 changes");
            var cache = FreshMvvm.FreshIOC.Container.Resolve<Picking.IPickingDb>().conn;
            Assert.Equal(1001, cache.Table<Picking.Models.LeasePackage>().FirstAsync(lp => lp.Code == "LP-4002").Result.TransportId);
            Assert.DoesNotContain(pickRequest.LeasePackages, lp => lp.Code == "LP-4002");

            harness.Person("Unpack\n");
            pickRequest.LeasePackageTappedCommand.Execute(pickRequest.LeasePackages.Single(lp => lp.Code == "LP-4003"));
            Harness.Until(() => pickRequest.TransportProducts.Single(tp => tp.ProductCode == "H-120").Cnt == 34);

            harness.Person("n\n");
            pick.RemoveAllCommand.Execute(null);
            Harness.Until(() => harness.Shown.Contains("Dismiss 2 pending changes?"));
            Assert.Equal("2 changes", pick.CntChangesText);
            harness.Person("y\n");
            pick.RemoveAllCommand.Execute(null);
            Harness.Until(() => pick.CntChangesText == "0 changes");
        }
    }
}
