/*
 * Adds to the transport page model the upload of one transport's items with their loaded state.
 * Each item is sent with only the id that fits its kind, and the other id is set to NO_ID. An
 * answer that is null or not OK returns false without a message, while an exception shows its
 * text. After an OK the modified flags are cleared and saved, and the list and the selection are
 * redrawn because the items changed in place.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.LoadControl.Models;

namespace BELMEZA.Scan.LoadControl.PageModels
{
    public partial class TransportPageModel
    {
        /// <summary>
        /// Sends the loaded state of the transport's items to the server. On success the items are
        /// no longer modified, locally as well.
        /// </summary>
        private async Task<bool> uploadTransport(Transport transport)
        {
            try
            {
                _userDialogs.ShowLoading(rscMessages.BT_btCommunication);

                var result = await _dwWcf.AppDataRequest<BTSBase>(
                    BTSCommand.setTransportLoaded,
                    new BTSSetTransportLoaded
                    {
                        transportId = transport.Id,
                        transportCode = transport.Code,
                        transportItems = transport.TransportItems.Select(ti => new BTSTransportItem
                        {
                            code = ti.Code,
                            name = ti.Name,
                            isLoaded = ti.IsLoaded,
                            colloId = ti.IsCollo ? ti.ColloId : cBtCommunication.NO_ID,
                            leasePackageId = ti.IsPackage ? ti.LeasePackageId : cBtCommunication.NO_ID,
                            isBlackBox = ti.IsBlackBox
                        }).ToList()
                    });

                // A refused upload leaves every IsModified flag set, so a later upload still sees
                // those items as modified.
                if (result == null || result.result != BTSResult.OK)
                {
                    return false;
                }

                // Only the items that were modified before the upload are saved again, now with
                // their flag cleared, so the stored rows match the sent state.
                var savedItems = transport.TransportItems.Where(ti => ti.IsModified).ToList();
                savedItems.ForEach(ti => ti.IsModified = false);
                await _dwScanDb.SaveTransportItems(transport, savedItems, null);

                // The items changed in place and no collection event was raised, so the views are
                // told to reread the list and the selection.
                Transports.RaiseOnCollectionChanged();
                RaisePropertyChanged(nameof(SelectedTransport));
                return true;
            }
            catch (Exception exc)
            {
                await _userDialogs.AlertAsync(exc.Message, rscMessages.Error);
            }
            finally
            {
                _userDialogs.HideLoading();
            }

            return false;
        }
    }
}
