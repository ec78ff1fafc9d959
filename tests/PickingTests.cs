using System.Linq;
using BELMEZA.Scan.Picking.PageModels;
using Xamarin.Forms;
using Xunit;

namespace BELMEZA.Scan.Tests
{
    public class PickingTests
    {
        /// <summary>
        /// The caller passes the condition to wait for, because each kind of code selects a
        /// different property.
        /// </summary>
        static void Enter(PickPageModel pick, string code, System.Func<bool> selected)
        {
            pick.ScannerCode = code;
            Harness.Ui(() => pick.EntryCodeReturnCommand.Execute(null));
            Harness.Until(selected);
        }

        /// <summary>The packages of the chosen pick request and transport that the app keeps for offline picking.</summary>
        static int CachedPackages() => FreshMvvm.FreshIOC.Container.Resolve<Picking.IPickingDb>().conn.Table<Picking.Models.LeasePackage>().CountAsync().Result;

        static PickPageModel OpenPicking(Harness harness)
        {
            var pick = harness.Open<PickPageModel>("Picking");
            // The first appearance restores the stored selections and then settles the toolbar.
            Harness.Until(() => !pick.CurrentPage.ToolbarItems.Contains(Harness.Find<ToolbarItem>(pick, "mmiShowChangeLog")));
            return pick;
        }

        /// <summary>Project by code, pick request from the list, transport by code.</summary>
        static PickPageModel ChooseSelection(Harness harness)
        {
            var pick = OpenPicking(harness);
            Enter(pick, "P-100", () => pick.SelectedProject?.Code == "P-100");
            ChoosePickRequestAndTransport(harness, pick);
            return pick;
        }

        static void ChoosePickRequestAndTransport(Harness harness, PickPageModel pick)
        {
            Harness.Ui(() => pick.SelectPickRequestCommand.Execute(null));
            Harness.Until(() => harness.Top is TransportSelectPageModel select && select.Transports.Any(t => t.Code == "PR-1003"));
            var requests = (TransportSelectPageModel)harness.Top;
            Harness.Tap(Harness.Find<ListView>(requests, "LstTransportSelect"), requests.Transports.Single(t => t.Code == "PR-1003"));
            // The wait also needs both packages of the request in the offline cache, so the steps
            // after it see the cached copy complete.
            Harness.Until(() => pick.SelectedPickRequest?.Code == "PR-1003" && CachedPackages() == 2);

            Enter(pick, "T-1001", () => pick.SelectedTransport?.Code == "T-1001");
        }

        [Fact]
        public void ProjectPickRequestAndTransportAreChosenAndAnUnknownCodeGivesItsMessage()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness().Start();
            Harness.UseServer(server);
            // With no project chosen yet, a tap on the project panel opens the project list.
            var pick = OpenPicking(harness);
            // Of the panel's child layouts, only the project panel carries a gesture recognizer.
            var projectPanel = Harness.Find<StackLayout>(pick, "panelPickRequest").Children.OfType<StackLayout>().Single(panel => panel.GestureRecognizers.Count > 0);
            Assert.True(projectPanel.IsEnabled);
            // Running the recognizer's command acts as a tap.
            Harness.Ui(() => ((TapGestureRecognizer)projectPanel.GestureRecognizers[0]).Command.Execute(null));
            Harness.Until(() => harness.Top is ProjectSelectPageModel select && select.Projects.Any(p => p.Code == "P-100"));
            var projectList = (ProjectSelectPageModel)harness.Top;
            Harness.Tap(Harness.Find<ListView>(projectList, "LstProjectSelect"), projectList.Projects.Single(p => p.Code == "P-100"));
            Harness.Until(() => harness.Top == pick && pick.SelectedProject?.Code == "P-100");

            ChoosePickRequestAndTransport(harness, pick);
            // The chosen request lists two materials, matching its two transport products.
            Assert.Equal(2, pick.SelectedPickRequest?.CntMaterial);

            // The server did not cut the project list, so the list comes without a warning.
            Harness.Ui(() => pick.SelectProjectCommand.Execute(null));
            // The list opens with the current project already selected. Tapping that project
            // returns to the picking page unchanged.
            Harness.Until(() => harness.Top is ProjectSelectPageModel select && select.SelectedProject?.Code == "P-100");
            var projects = (ProjectSelectPageModel)harness.Top;
            Assert.DoesNotContain("narrow the filter", harness.Shown);
            Harness.Tap(Harness.Find<ListView>(projects, "LstProjectSelect"), projects.SelectedProject);
            Harness.Until(() => harness.Top == pick);

            // The newline dismisses the unknown-code alert.
            harness.Person("\n");
            pick.ScannerCode = "XX-1";
            Harness.Ui(() => pick.EntryCodeReturnCommand.Execute(null));
            Harness.Until(() => harness.Shown.Contains("[alert] Error: Unknown code."));

            // The pick date filter takes out the pick request picked outside it; transports without a pick date stay.
            Harness.Ui(() => pick.SelectPickRequestCommand.Execute(null));
            Harness.Until(() => harness.Top is TransportSelectPageModel select && select.Transports.Any(t => t.Code == "PR-1003"));
            var requests = (TransportSelectPageModel)harness.Top;
            var pickDates = requests.Transports.Single(t => t.Code == "PR-1003").DtPick;
            Harness.Ui(() =>
            {
                // The window starts one day after the request's last pick date, so that request
                // falls wholly outside it.
                requests.DtPickEndFilter = pickDates.dtEnd.AddDays(30);
                requests.DtPickStartFilter = pickDates.dtEnd.AddDays(1);
            });
            Harness.Until(() => requests.Transports.Any(t => t.Code == "T-1001") && !requests.Transports.Any(t => t.Code == "PR-1003"));
            // Filtering must not list any transport twice.
            Assert.Equal(requests.Transports.Count, requests.Transports.Select(t => t.Code).Distinct().Count());
        }

        [Fact]
        public void MaterialIsPickedIntoANewPackageAndANewColloAndUploaded()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness().Start();
            Harness.UseServer(server);
            var pick = ChooseSelection(harness);

            Harness.Ui(() => pick.SelectColloCommand.Execute(null));
            Harness.Until(() => harness.Top is ColloSelectPageModel);
            Harness.Ui(() => ((ColloSelectPageModel)harness.Top).CreateColloCommand.Execute(null));
            Harness.Until(() => harness.Top is CreateColloPageModel createCollo && createCollo.ColloTypes.Count == 2);
            var newCollo = (CreateColloPageModel)harness.Top;
            // The type is chosen by scanning its code; the untyped entry at the top of the list has none.
            newCollo.ScanColloTypeCode = true;
            newCollo.ScannerCode = "ct-box";
            Harness.Ui(() => newCollo.EntryCodeReturnCommand.Execute(null));
            Harness.Until(() => newCollo.CurrentColloType?.ColloTypeCode == "CT-BOX" && !newCollo.ScanColloTypeCode);
            newCollo.NewColloCode = "C-NEW";
            Harness.Ui(() => newCollo.CreateColloCommand.Execute(null));
            Harness.Until(() => pick.SelectedCollo?.Code == "C-NEW" && harness.Top == pick);

            Harness.Ui(() => pick.SelectLeasePackageCommand.Execute(null));
            Harness.Until(() => harness.Top is LeasePackageSelectPageModel);
            Harness.Ui(() => ((LeasePackageSelectPageModel)harness.Top).CreatePackageCommand.Execute(null));
            Harness.Until(() => harness.Top is CreateLeasePackagePageModel createPackage && createPackage.PackagingProducts.Count == 2);
            var newPackage = (CreateLeasePackagePageModel)harness.Top;
            // Two packaging products are loaded, and one of them belongs to the project.
            Assert.Equal("2 packaging products, 1 of the project", newPackage.PackagingProductLoadedText);
            newPackage.CurrentPackagingProduct = newPackage.PackagingProducts.Single(pp => pp.ProductCode == "PAL-EU");
            newPackage.NewLeasePackageCode = "LP-NEW";
            Harness.Ui(() => newPackage.CreateLeasePackageCommand.Execute(null));
            Harness.Until(() => pick.SelectedLeasePackage?.Code == "LP-NEW" && harness.Top == pick);
            // A package created on the device has a negative Id until it is uploaded.
            Assert.True(pick.SelectedLeasePackage?.Id < 0);

            Harness.Ui(() => pick.EditPickRequestCommand.Execute(null));
            Harness.Until(() => harness.Top is PickRequestPageModel pickRequest && pickRequest.TransportProducts.Count == 2);
            var pickRequest = (PickRequestPageModel)harness.Top;
            Harness.Ui(() => pickRequest.TransportProductTappedCommand.Execute(pickRequest.TransportProducts.Single(tp => tp.ProductCode == "D-900")));
            Harness.Until(() => harness.Top is MaterialPageModel material && material.CurrentMaterial?.ProductCode == "D-900");
            var material = (MaterialPageModel)harness.Top;
            // AllCommand sets AddCnt to the whole open count of 12. AddCommand then packs all of
            // it, leaving 0 open and three pending changes.
            Harness.Ui(() => material.AllCommand.Execute(null));
            Assert.Equal(12, material.AddCnt);
            Harness.Ui(() => material.AddCommand.Execute(null));
            Harness.Until(() => material.CurrentMaterial.Cnt == 0 && pick.CntChangesText == "3 changes");
            // With the interactive switch on, a typed code only selects its material.
            var doors = material.CurrentMaterial;
            // Interactive mode only moves the selection: H-120 keeps its 24 and the change count
            // stays at 3.
            Harness.Ui(() => material.ScanEvalInteractive = true);
            material.ScannerCode = "H-120";
            Harness.Ui(() => material.EntryCodeReturnCommand.Execute(null));
            Harness.Until(() => material.CurrentMaterial?.ProductCode == "H-120");
            Assert.Equal((24d, "3 changes"), (material.CurrentMaterial.Cnt, pick.CntChangesText));
            Harness.Ui(() =>
            {
                material.ScanEvalInteractive = false;
                material.CurrentMaterial = doors;
            });
            // Without it, a typed code of another material scrolls to it and packs one unit.
            material.ScannerCode = "H-120";
            Harness.Ui(() => material.EntryCodeReturnCommand.Execute(null));
            Harness.Until(() => material.CurrentMaterial?.ProductCode == "H-120" && pick.CntChangesText == "4 changes");
            Assert.Equal(23, material.CurrentMaterial.Cnt);
            // One press of the device's back key goes back one page.
            Harness.Ui(() => harness.Activity.OnBackPressed());
            Harness.Until(() => harness.Top is PickRequestPageModel);

            // Upload clears the pending changes and replaces the package's negative Id with the
            // server's positive one.
            Harness.Ui(() => pick.UploadCommand.Execute(null));
            Harness.Until(() => pick.CntChangesText == "0 changes" && pick.SelectedLeasePackage?.Id > 0);
            var package = server.Data.leasePackages.Single(lp => lp.code == "LP-NEW");
            var collo = server.Data.colli.Single(c => c.code == "C-NEW");
            Assert.Equal(package.leasePackageId, pick.SelectedLeasePackage?.Id);
            Assert.Equal(collo.colliId, package.colliId);
            Assert.Equal(12, package.material.Single(m => m.productCode == "D-900").cnt);
            Assert.Equal(1, package.material.Single(m => m.productCode == "H-120").cnt);
            // D-900 was packed completely, so the server drops it from the pick request's open
            // material.
            Assert.DoesNotContain(server.Data.transports.Single(t => t.transportCode == "PR-1003").material, m => m.productCode == "D-900");
        }

        [Fact]
        public void APackageIsMovedAnotherUnpackedAndDismissingTheChangesAsksFirst()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness().Start();
            Harness.UseServer(server);
            var pick = ChooseSelection(harness);

            // A package of another transport, without content, is fetched by its code once the person confirms.
            Harness.Ui(() => pick.SelectLeasePackageCommand.Execute(null));
            Harness.Until(() => harness.Top is LeasePackageSelectPageModel);
            var packages = (LeasePackageSelectPageModel)harness.Top;
            // "y" confirms taking over the package from another transport.
            harness.Person("y\n");
            packages.ScannerCode = "LP-4004";
            Harness.Ui(() => packages.EntryCodeReturnCommand.Execute(null));
            Harness.Until(() => pick.SelectedLeasePackage?.Code == "LP-4004" && harness.Top == pick);

            Harness.Ui(() => pick.EditPickRequestCommand.Execute(null));
            Harness.Until(() => harness.Top is PickRequestPageModel pickRequest && pickRequest.LeasePackages.Count == 2 && pickRequest.TransportProducts.Count == 2);
            var pickRequest = (PickRequestPageModel)harness.Top;

            // The scripted line picks the "Assign to transport" action for the tapped package.
            harness.Person("Assign to transport\n");
            Harness.Ui(() => pickRequest.LeasePackageTappedCommand.Execute(pickRequest.LeasePackages.Single(lp => lp.Code == "LP-4002")));
            Harness.Until(() => pick.CntChangesText == "1 changes");
            var cache = FreshMvvm.FreshIOC.Container.Resolve<Picking.IPickingDb>().conn;
            // The cached package now carries the selected transport's id, and the package leaves
            // the request's list.
            Assert.Equal(1001, cache.Table<Picking.Models.LeasePackage>().FirstAsync(lp => lp.Code == "LP-4002").Result.TransportId);
            Harness.Until(() => !pickRequest.LeasePackages.Any(lp => lp.Code == "LP-4002"));

            // Unpacking returns the package's content to the open material: H-120 rises from 24 to
            // 34.
            harness.Person("Unpack\n");
            Harness.Ui(() => pickRequest.LeasePackageTappedCommand.Execute(pickRequest.LeasePackages.Single(lp => lp.Code == "LP-4003")));
            Harness.Until(() => pickRequest.TransportProducts.Single(tp => tp.ProductCode == "H-120").Cnt == 34);

            // "n" declines, so both changes stay. The "y" that follows dismisses them.
            harness.Person("n\n");
            Harness.Ui(() => pick.RemoveAllCommand.Execute(null));
            Harness.Until(() => harness.Shown.Contains("Dismiss 2 pending changes?"));
            Assert.Equal("2 changes", pick.CntChangesText);
            harness.Person("y\n");
            Harness.Ui(() => pick.RemoveAllCommand.Execute(null));
            Harness.Until(() => pick.CntChangesText == "0 changes");
        }
    }
}
