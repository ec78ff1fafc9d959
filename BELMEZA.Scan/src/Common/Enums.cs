/*
 * Two bit-flag enums, one for scan evaluation mode and one for enabled feature areas.
 */
using System;

namespace BELMEZA.Scan.Common
{
    [Flags]
    public enum ScanEvalInteractiveT
    {
        Off = 0x0,
        Interactive = 0x1,
        Fixed = 0x2,
    }

    [Flags]
    internal enum activeFeaturesT
    {
        None = 0x0,
        GoodsIn = 0x1,
        Picking = 0x2,
        LoadControl = 0x4,
        QualityControl = 0x8,
        /// <summary>
        /// All is 0xF, the four feature bits together: 1|2|4|8 = 15.
        /// </summary>
        All = 0xF,
    }
}
