using Rhino.Collections;

namespace BrataLix {
  public interface IArchivable {
    // Because ArchivableDictionary is available, it is used. But must be only used in writing and reading context, 
    // not as data container to share data somewhere other than reading and writing to 3dm file or Rhino object)
    ArchivableDictionary ToArchive();
    /// <summary>
    /// Reads back what ToArchive wrote, so both must use the same keys.
    /// </summary>
    void FromArchive(ArchivableDictionary archive);
  }
}
