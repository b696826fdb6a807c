/*
 * Rotation reference choices for a foot; Varies is set to 1000, apart from the others.
 */
using System.ComponentModel;

namespace IxviRia {
  internal enum RotRef {
    Forward,
    Backward,
    [Description("Bisector Fwd Bwd")]
    Bisector,
    [Description("Snap to axis")]
    SnapToAxis,
    [Description("varies")]
    Varies = 1000
  }
}
