/*
 * Pairs an item identifier with a hash string and raw logo bytes.
 */
using BELMEZA.Scan.Common;

namespace BELMEZA.Scan.Interfaces {
	public class cItemLogoHash {
		public sIdOt item;
		public string hash;
		public byte[] logo;
		public cItemLogoHash() { }
	}
}
