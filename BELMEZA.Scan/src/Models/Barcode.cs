/*
 * A scanned barcode value with its symbology type.
 */
using BELMEZA.Scan.Interfaces;

namespace BELMEZA.Scan.Models {
	public class Barcode {
		public string Data { get; set; }
		public string Type { get; set; }
		/// <summary>
		/// Example: "123" / "EAN13" gives "123 / EAN13".
		/// </summary>
		public string Info { get => Data + " / " + Type; }

		public Barcode() {

		}

		public Barcode(string data, string type) {
			Data = data;
			Type = type;
		}

		public override string ToString() {
			// Only Data, without the type.
			return Data;
		}
	}
}
