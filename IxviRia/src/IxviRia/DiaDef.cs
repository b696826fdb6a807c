/*
 * Ways to define a diameter, each with a readable label in a Description attribute.
 */
using System.ComponentModel;

namespace IxviRia {
  internal enum DiaDef {
    [Description("Equal area as circle")]
    EqualArea,
    [Description("Outer diameter")]
    Outer,
    [Description("Inner diameter")]
    Inner
  }
}
