/*
 * Two bond kinds, each with a readable label in a Description attribute.
 */
using System.ComponentModel;

namespace IxviRia {
  internal enum BondType {
    [Description("Ball bond")]
    BallBond,
    [Description("Wedge bond")]
    WedgeBond
  }
}
