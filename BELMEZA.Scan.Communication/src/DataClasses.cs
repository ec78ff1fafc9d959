/*
 * Two bit-flag enums; members combine with bitwise OR, and zero means none.
 */
using System;
using System.Data.SqlClient;

namespace BELMEZA.Scan.Communication
{
    [Flags]
    public enum PackProductFlagsT
    {
        None = 0,
        VerifyProject = 1,
        VerifyQ2 = 2,

        /// <summary>
        /// Upper sixteen bits, kept apart from the low verify flags.
        /// </summary>
        ShowProductDetails = 0x00010000,
        PackFailed = 0x00020000,
    }

    [Flags]
    public enum TransportNotPicking : int
    {
        None = 0,
        PickRequest = 1,
        Transport = 2,
    }
}
