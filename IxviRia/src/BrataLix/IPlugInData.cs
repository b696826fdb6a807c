/*
 * Plug-in data contract: change notification, change tracking, archiving, plus id and document.
 */
using System.ComponentModel;

using Rhino;

namespace BrataLix {
  public interface IPlugInData : INotifyPropertyChanged, IChangeTracking, IArchivable {
    ObjId Id { get; set; }
    RhinoDoc Doc { get; set; }
  }
}
