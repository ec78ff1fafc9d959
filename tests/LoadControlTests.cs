using System.Linq;
using BELMEZA.Scan.LoadControl.PageModels;
using Xunit;

namespace BELMEZA.Scan.Tests
{
    /// <summary>
    /// Each test starts its own server and harness, so the data seen here is the server's starting
    /// data and nothing carries over from another test.
    /// </summary>
    public class LoadControlTests
    {
        /// <summary>Opens load control and fetches a transport by its typed code.</summary>
        internal static TransportPageModel FetchTransport(Harness harness, string code)
        {
            var loadControl = harness.Open<TransportPageModel>("Load control");
            Fetch(loadControl, code);
            return loadControl;
        }

        /// <summary>
        /// Returns only once the page shows the typed transport, so callers can read
        /// SelectedTransport right away. A code the server does not know leaves this wait unmet.
        /// </summary>
        internal static void Fetch(TransportPageModel loadControl, string code)
        {
            loadControl.ScannerCode = code;
            Harness.Ui(() => loadControl.EntryCodeReturnCommand.Execute(null));
            Harness.Until(() => loadControl.SelectedTransport?.Code == code);
        }

        [Fact]
        public void ATransportIsFetchedItsItemsAreMarkedLoadedAndSavedToTheServer()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness().Start();
            Harness.UseServer(server);
            var loadControl = FetchTransport(harness, "T-1001");
            Assert.Equal(3, loadControl.SelectedTransport.TransportItems.Count);

            Harness.Ui(() => loadControl.EditTransportCommand.Execute(null));
            Harness.Until(() => harness.Top is TransportItemsPageModel);
            var items = (TransportItemsPageModel)harness.Top;
            // One collo and one lease package are scanned, marking two of the three items. The
            // text counts loaded over total per kind: colli 1 of 2, packages 1 of 1.
            foreach (var code in new[] { "C-3001", "LP-4001" })
            {
                items.ScannerCode = code;
                Harness.Ui(() => items.EntryCodeReturnCommand.Execute(null));
            }
            Harness.Until(() => items.TransportItems.Count(ti => ti.IsLoaded) == 2);
            Assert.Equal("C: 1/2   P: 1/1", items.ItemsInTransportText);

            Harness.Ui(() => loadControl.TransportSave.Execute(null));
            var stored = server.Data.transports.Single(t => t.transportCode == "T-1001").transportItems;
            // Saving runs in the background, so the test waits on the server's stored list. The
            // collo that was never scanned must stay unloaded there.
            Harness.Until(() => stored.Count(ti => ti.isLoaded) == 2);
            Assert.False(stored.Single(ti => ti.code == "C-3002").isLoaded);
            // ItemsModified clears only after the save has gone through.
            Harness.Until(() => loadControl.SelectedTransport?.ItemsModified == false);

            // A confirmed unload is stored with the transport's items.
            var cache = FreshMvvm.FreshIOC.Container.Resolve<ITransportDb>();
            Assert.Equal(2, cache.GetAllTransports().Result.Single().TransportItems.Count(ti => ti.IsLoaded));
            // The scripted "y" is queued before the command, which asks for confirmation before
            // unloading.
            harness.Person("y\n");
            Harness.Ui(() => loadControl.UnloadTransport.Execute(null));
            Harness.Until(() => cache.GetAllTransports().Result.Single().TransportItems.All(ti => !ti.IsLoaded));
        }

        [Fact]
        public void AnUnknownTransportCodeGivesItsMessageAndUnloadAsksFirst()
        {
            using var server = Harness.StartServer();
            // The scripted newline dismisses the invalid-transport alert.
            using var harness = new Harness("\n").Start();
            Harness.UseServer(server);
            var loadControl = harness.Open<TransportPageModel>("Load control");

            loadControl.ScannerCode = "T-9999";
            Harness.Ui(() => loadControl.EntryCodeReturnCommand.Execute(null));
            Harness.Until(() => harness.Shown.Contains("[alert] Invalid transport"));

            // "n" declines the unload question, so the item marked loaded below must still be
            // loaded afterwards.
            harness.Person("n\n");
            Fetch(loadControl, "T-1001");
            loadControl.SelectedTransport.TransportItems.First().setIsLoaded(true);
            Harness.Ui(() => loadControl.UnloadTransport.Execute(null));
            Harness.Until(() => harness.Shown.Contains("Unload transport T-1001?"));
            Assert.True(loadControl.SelectedTransport.TransportItems.First().IsLoaded);
        }
    }
}
