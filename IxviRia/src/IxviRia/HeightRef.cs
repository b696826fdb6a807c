/*
 * Height reference choices; Varies is set to 1000, apart from the normal values.
 */
using System.ComponentModel;

namespace IxviRia {
  internal enum HeightRef {
    Source,
    [Description("Destination")]
    Dest,
    [Description("varies")]
    Varies = 1000
  }
}
