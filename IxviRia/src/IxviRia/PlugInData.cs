using Rhino;
using Rhino.Collections;
using Rhino.FileIO;
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Geometry;
using Rhino.UI;

using LanmeBex;
using BrataLix;

namespace IxviRia
{
    /// <summary>
    /// Model-linked data saved with the document through ToArchive and FromArchive. Property
    /// setters mark the object changed.
    /// </summary>
    class AssociatedObject : ChangeTracking, IPlugInData
    {
        ObjId id;
        ObjId masterId;

        /// <summary>
        /// Reference to the parent .3dm Rhino document.
        /// When assigned correctly it should never be null.
        /// </summary>
        public RhinoDoc Doc { get; set; }

        /// <summary>
        /// Unique document ID shared with some geometry and its layer attributes.
        /// </summary>
        public ObjId Id
        {
            get => id;
            set => SetAndNotify(ref id, value);
        }

        internal ObjId MasterId
        {
            get => masterId;
            set => SetAndNotify(ref masterId, value);
        }

        public ArchivableDictionary ToArchive()
        {
            var dict = new ArchivableDictionary();
            // Both ids are written as Guids, so ObjId must convert to and from Guid.
            dict.Set("Id", (Guid)id);
            dict.Set("MasterId", (Guid)masterId);
            return dict;
        }

        public void FromArchive(ArchivableDictionary archive)
        {
            // IsChanged is reset, and fields are written directly rather than through the
            // properties, so loading does not look like a user edit.
            IsChanged = false; // Otherwise first remove or assign property triger changes.
            masterId = archive.GetGuid("MasterId");
        }
    }

    class WireCrv : AssociatedObject
    {
    }
    class WirePolysrf : AssociatedObject
    {
    }
    class WireCrvLayerData : AssociatedObject
    {
    }
    class WirePolysrfLayerData : AssociatedObject
    {
    }
}
