/*
 * Three cross-section shapes: circular, polygonal and rectangular, without any display labels.
 */
namespace IxviRia {
  internal enum CrossSection {
    Circular,
    Polygonal,
    Rectangular
  }
}
