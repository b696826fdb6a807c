/*
 * Shared constants: the text "varies", three names for new wire layers, and three per-axis factors
 * that differ only slightly from one another.
 */
namespace IxviRia {
  internal static class Globals {
    internal const string varies = "varies";
    internal const string newWireDefLayerName = "WireDef";
    internal const string newWireCrvLayerName = "WireCrv";
    internal const string newWirePolysrfLayerName = "WirePolysrf";

    internal const double X_PREFERENCE = 1.0001;
    internal const double Y_PREFERENCE = 1.0002;
    internal const double Z_PREFERENCE = 1.0000;
  }
}
