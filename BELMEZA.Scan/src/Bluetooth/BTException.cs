/*
 * Defines two exception types for the Bluetooth code: one carries an error code for connection and
 * stream failures, and the other carries no data.
 */
using System;
namespace BELMEZA.Scan.Bluetooth
{
	public class BTNotConnectedException : Exception
	{
		public enum ErrorCodeT
		{
			NotAvailable = 1,
			NotConnected = 2,
			NoStream = 3,
			NoResponse = 4,
			CommunicationError = 5
		}

		public ErrorCodeT ErrorCode { get; set; }

		public BTNotConnectedException(ErrorCodeT errorCode)
		{
			ErrorCode = errorCode;
		}
	}

	public class BTDataException : Exception
	{
	}
}
