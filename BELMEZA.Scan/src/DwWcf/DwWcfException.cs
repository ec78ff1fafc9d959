/*
 * Exception that pairs an ErrorCodeT category with an optional message and inner exception, and
 * formats both into display text.
 */
using System;

namespace BELMEZA.Scan.DwWcf
{
    public class DwWcfException : Exception
    {
        public enum ErrorCodeT
        {
            ServerNotSet = 1,
            ServerUnreachable,
            InvalidCredentials,
            NoLAN,
            NoInternet,
            NoLicense,
            NoWcfBuffer
        }
        public ErrorCodeT ErrorCode { get; set; }

        public DwWcfException(ErrorCodeT errorCode, string msg = null, Exception innerException = null) : base(msg, innerException)
        {
            ErrorCode = errorCode;
        }

        public string formatMessage(string txt)
        {
            // Enum names are printed. For example, txt "Login" with NoLicense gives "Login
            // [NoLicense]" when Message is empty, and otherwise that text plus a newline and
            // Message.
            return string.IsNullOrEmpty(Message)
                ? string.Format("{0} [{1}]", txt, ErrorCode)
                : string.Format("{0} [{1}]\n{2}", txt, ErrorCode, Message);
        }
    }
}
