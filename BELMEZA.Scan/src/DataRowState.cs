/*
 * Row states as single bits, combinable by bitwise OR via Flags.
 */
using System;

namespace BELMEZA.Scan {
[Flags]
public enum DataRowState {
  Detached = 0x01,
  Unchanged = 0x02,
  Added = 0x04,
  Deleted = 0x08,
  Modified = 0x10
}
}
