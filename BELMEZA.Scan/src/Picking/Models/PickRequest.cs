/*
 * Keeps a transport in the separate PickRequest table. It is either a field-by-field copy of an
 * existing Transport or built from a server BTSTransport through the Transport constructor.
 */
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.LoadControl.Models;
using SQLite;

namespace BELMEZA.Scan.Picking.Models
{
	[Table("PickRequest")]
	public class PickRequest : Transport
	{
		public PickRequest()
		{
		}

		/// <summary>
		/// Copies the Id and the listed fields only. Any other Transport property keeps the value
		/// the parameterless base constructor gave it.
		/// </summary>
		public PickRequest(Transport transport)
		{
			Id = transport.Id;
			Code = transport.Code;
			TransportName = transport.TransportName;
			ProjectId = transport.ProjectId;
			ProjectCode = transport.ProjectCode;
			ProjectName = transport.ProjectName;
			PlaceUnload = transport.PlaceUnload;
			DtLoad = transport.DtLoad;
			DtPick = transport.DtPick;
			CntColli = transport.CntColli;
			CntPackage = transport.CntPackage;
			CntMaterial = transport.CntMaterial;
			IsPicking = transport.IsPicking;
		}

		public PickRequest(BTSTransport btsTransport) : base(btsTransport)
		{
		}
	}
}
