/*
 * Adds to the goods-in page model the lookup of a code. The server returns the object type and id
 * for the code, and the method branches on the type. A project is selected directly. A transport
 * or purchase document is loaded for the selected project and set through its property after the
 * backing field is cleared. An unknown type, an empty server answer and a missing transport or
 * document all end in the same warning, and an exception ends in an error alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.GoodsIn.Models;
using BELMEZA.Scan.LoadControl.Models;

namespace BELMEZA.Scan.GoodsIn.PageModels
{
	public partial class GoodsInPageModel
	{
		/// <summary>
		/// Resolves a scanned or typed code on the server and selects the project, transport or
		/// purchase document it names. Transports and purchase documents need a project first.
		/// </summary>
		private async Task<bool> evalCode(string code)
		{
			try
			{
				_userDialogs.ShowLoading(rscMessages.BT_btCommunication);
				var codeInfo = await _dwWcf.AppDataRequest<BTSIdOtCode>(BTSCommand.getIdFromCode, new BTSGetIdFromCode() { code = code });
				// Hidden before the branches, so the project check and the alerts are not covered
				// by the indicator; finally hides it again on every path.
				_userDialogs.HideLoading();
				// A null answer falls back to None, which matches no case and reaches the unknown
				// scan warning.
				switch (codeInfo?.ot ?? FacProductObjectT.None)
				{
					case FacProductObjectT.Project:
						return await selectProjectById(codeInfo.id);

					case FacProductObjectT.WhTransport:
						if (!await checkProjectSelected())
							return false;
						BTSTransportInfo transportInfo = await _dwWcf.AppDataRequest<BTSTransportInfo>(BTSCommand.getTransportInfo, new BTSGetTransportInfo()
						{
							transportIds = new List<int>() { codeInfo.id },
							projectId = SelectedProject.Id,
							includeItems = false,
						});
						var btsTransport = transportInfo?.transports?.FirstOrDefault();
						// break only leaves the switch, so a transport that the server does not
						// return for this project gets the unknown scan warning.
						if (btsTransport == null)
							break;
						_selectedTransport = null; // force raise property changed in following setter call
						SelectedTransport = new Transport(btsTransport);
						return true;

					case FacProductObjectT.PurchaseMaster:
						if (!await checkProjectSelected())
							return false;
						BTSOrderInfo orderInfo = await _dwWcf.AppDataRequest<BTSOrderInfo>(BTSCommand.getOrderInfo, new BTSGetOrderInfo()
						{
							orderMasterIds = new List<int>() { codeInfo.id },
							projectId = SelectedProject.Id,
							getDocuments = true,
							getSuppliers = true,
						});
						var document = orderInfo?.documents?.FirstOrDefault();
						// As with transports, a document missing from the answer leads to the
						// unknown scan warning rather than an error.
						if (document == null)
							break;
						_selectedPurchaseDocument = null; // force raise property changed in following setter call
						SelectedPurchaseDocument = new PurchaseDocument(document, orderInfo.suppliers);
						return true;
				}
				await _userDialogs.AlertAsync(rscMessages.UnknownScan, true, rscMessages.Warning);
			}
			catch (Exception exception)
			{
				await _userDialogs.AlertAsync(exception.Message, rscMessages.Error);
			}
			finally
			{
				_userDialogs.HideLoading();
			}
			// Reached after either alert; only the three successful branches return true.
			return false;
		}
	}
}
