/*
 * Enum of three foot roles: Source, Stitch and Dest.
 */
namespace IxviRia {
  internal enum FootType {
    Source,
    Stitch,
    Dest
  }
}
