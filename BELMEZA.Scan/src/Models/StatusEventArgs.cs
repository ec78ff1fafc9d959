using System;

namespace BELMEZA.Scan.Models
{
	/// <summary>
	/// A scan as a scanner reports it: the code and its symbology.
	/// </summary>
	public class StatusEventArgs : EventArgs
	{
		public StatusEventArgs(string data, string barcodeType)
		{
			Data = data;
			BarcodeType = barcodeType;
		}

		public string Data { get; }
		public string BarcodeType { get; }
	}

	/// <summary>
	/// Scanner-specific settings passed to IScanner.SetConfig.
	/// </summary>
	public interface IScannerConfig
	{
	}
}
