/*
 * Ties a wire layout to a Rhino layer whose id is its Id, and keeps it in PlugInData under that
 * id. It owns two locked sibling layers, one for wire curves and one for wire polysurfaces, which
 * are created on demand when their stored id no longer resolves. Static helpers build a new layout
 * with uniquely named layers, find the layout tied to a given layer, or ask the user whether to
 * create one. Doc must be set before any layer-resolving member is used. Setters notify through
 * the change-tracking base, and FromArchive restores fields without going through most of them.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using BrataLix;

using Rh = Rhino;
using RUI = Rhino.UI;
using RDo = Rhino.DocObjects;

using Eto.Forms;

using Rhino.Collections;

using static BrataLix.ArchivableExtensions;

using IxviRia.Views;


namespace IxviRia
{
    class WireLayout : LanmeBex.ChangeTracking, IPlugInData
    {
        #region IPlugInData properies

        /// <summary>
        /// Holds the id of the wire-definition layer; AssociatedLayout looks layouts up in
        /// PlugInData by this layer id.
        /// </summary>
        ObjId _id;
        public ObjId Id
        {
            get { return _id; }
            set
            {
                SetAndNotify(ref _id, value);
            }
        }

        /// <summary>
        /// Looked up from Doc on every access, so it follows the current layer table.
        /// </summary>
        internal RDo.Layer WireDefLayer => Doc.Layers.FindId(Id);

        #endregion

        #region AssociatedLayer

        /// <summary>
        /// Creates the associated layer next to the wire-definition layer, under that layer's
        /// parent. It registers a T whose MasterId points back to this layout, which is how
        /// AssociatedLayout gets from a curve or polysurface layer back to its layout.
        /// </summary>
        private RDo.Layer NewAssotiatedLayer<T>(string name) where T: AssociatedObject, new()
        {
            RDo.Layer wireDefLayer = Doc.Layers.FindId(WireDefLayer.ParentLayerId);

            RDo.Layer layer = NewLayer(Doc, name, wireDefLayer);
            if (layer == null)
                return null;

            // Locked persistently so the generated geometry layer stays locked.
            layer.IsLocked = true;
            layer.SetPersistentLocking(true);

            T d = new T();
            d.Id = layer.Id;
            d.MasterId = Id;
            PlugInData.RegisterInstance(d);

            return layer;
        }

        #endregion

        #region Layer Ids of the assiciated layers

        ObjId _wireCrvLayerId;
        internal ObjId WireCrvLayerId
        {
            get { return _wireCrvLayerId; }
            set
            {
                SetAndNotify(ref _wireCrvLayerId, value);
            }
        }
        /// <summary>
        /// The getter has side effects: when the stored id is unset or the layer was deleted, it
        /// creates and registers a new layer and stores its id through the notifying setter.
        /// </summary>
        internal RDo.Layer WireCrvLayer
        {
            get
            {
                RDo.Layer layer = Doc.Layers.FindId(_wireCrvLayerId);
                if (layer == null)
                {
                    layer = NewAssotiatedLayer<WireCrvLayerData>(Globals.newWireCrvLayerName);
                    if (layer == null)
                        return null;

                    WireCrvLayerId = layer.Id;
                }
                return layer;
            }
        }

        ObjId _wirePolysrfLayerId;
        internal ObjId WirePolysrfLayerId
        {
            get { return _wirePolysrfLayerId; }
            set
            {
                SetAndNotify(ref _wirePolysrfLayerId, value);
            }
        }
        internal RDo.Layer WirePolysrfLayer
        {
            get
            {
                RDo.Layer layer = Doc.Layers.FindId(_wirePolysrfLayerId);
                if (layer == null)
                {
                    layer = NewAssotiatedLayer<WirePolysrfLayerData>(Globals.newWirePolysrfLayerName);
                    if (layer == null)
                        return null;

                    WirePolysrfLayerId = layer.Id;
                }
                return layer;
            }
        }

        #endregion

        public Rh.RhinoDoc Doc { get; set; }


        #region LayoutPars

        /// <summary>
        /// Picks a name not used among the would-be siblings: top-level layers when parent is null,
        /// otherwise parent's children. For example, with "Wire" and "Wire 2" taken, the loop tries
        /// "Wire", then "Wire 2", and settles on "Wire 3"; the lazy name query is re-evaluated on
        /// each check.
        /// </summary>
        static RDo.Layer NewLayer(Rh.RhinoDoc doc, string name, RDo.Layer parent = null)
        {
            IEnumerable<string> layerNames;
            if (parent == null)
                layerNames = doc.Layers
                    .Where(layer => layer.ParentLayerId == Guid.Empty)
                    .Select(layer => layer.Name);
            else
                layerNames = (parent.GetChildren() ?? new RDo.Layer[] { })
                    .Select(layer => layer.Name);
            string tentativeName = name;
            int i = 2;
            while (layerNames.Contains(tentativeName))
            {
                tentativeName = name + string.Format(" {0}", i);
                i += 1;
            }
            RDo.Layer layer;

            if (parent == null)
            {
                layer = doc.Layers.Add(tentativeName);
            }
            else
            {
                // A child layer takes its parent's colour.
                layer = doc.Layers.Add(tentativeName, parent.Id);
                layer.Color = parent.Color;
            }

            return layer;
        }
        /// <summary>
        /// Creates the wire-definition layer under parentLayer and registers the layout only after
        /// every enabled associated layer has been created; any failed step returns null.
        /// </summary>
        internal static WireLayout NewLayout(Rh.RhinoDoc doc, RDo.Layer parentLayer)
        {
            WireLayout wl = new WireLayout() { Doc = doc };

            RDo.Layer layer = NewLayer(doc, Globals.newWireDefLayerName, parentLayer);
            if (layer == null)
                return null;

            wl.Id = layer.Id;

            // Reading the getters here is what creates the curve and polysurface layers, and only
            // when the document settings ask for them.
            if (DocumentData.DocData.DrawWireCrv && wl.WireCrvLayer == null)
                return null;
            if (DocumentData.DocData.DrawWirePolysrf && wl.WirePolysrfLayer == null)
                return null;

            #region Add wiredef layer to plugindata

            PlugInData.RegisterInstance(wl);

            #endregion

            return wl;
        }
        /// <summary>
        /// Looks for a layout in this order: the layer itself is a layout, then the layer is an
        /// associated curve or polysurface layer whose MasterId leads to a layout, then any direct
        /// child layer is a layout; with no layer given it uses the current layer.
        /// </summary>
        internal static WireLayout AssociatedLayout(Rh.RhinoDoc doc, RDo.Layer layer = null)
        {
            if (layer == null)
                layer = doc.Layers.CurrentLayer;

            // Current layer is wireLayout layer
            WireLayout wl = PlugInData.Load<WireLayout>(layer.Id, doc);
            if (wl != null)
                return wl;

            #region Is current layer a WireCrvLayer or a WirePolysrfLayer?
            AssociatedObject layerData = PlugInData.Load<WireCrvLayerData>(layer.Id, doc);
            if (layerData == null)
                layerData = PlugInData.Load<WirePolysrfLayerData>(layer.Id, doc);
            if (layerData != null)
            {
                wl = PlugInData.Load<WireLayout>(layerData.MasterId, doc);
                if (wl != null)
                    return wl;
            }

            #endregion
            #region Does current layer have a WireLayout child?

            // Only direct children are searched, and the first child that has a layout wins.
            RDo.Layer[] childLayers = layer.GetChildren() ?? new RDo.Layer[] { };
            foreach (RDo.Layer childLayer in childLayers)
            {
                wl = PlugInData.Load<WireLayout>(childLayer.Id, doc);
                if (wl != null)
                    break;
            }
            if (wl != null)
                return wl;

            #endregion

            return null;
        }
        /// <summary>
        /// Returns the existing associated layout or, if the user agrees, one newly created under
        /// the current layer. The choice is matched by the returned button text, so it must equal
        /// the button label exactly.
        /// </summary>
        internal static WireLayout CurrentLayoutAsk(Rh.RhinoDoc doc, bool showParsDialog = true)
        {
            WireLayout wl = AssociatedLayout(doc);
            if (wl != null)
                return wl;

            CustomMessageBox messageBox = new CustomMessageBox("Current layer is not associated with an existing wire layout.\nCreate new Layout?",
                    new string[] { "Create New Layout", "Cancel" }) { Title = "Create New Layout?" };
            string result = messageBox.Show();
            if (result == "Create New Layout")
            {
                wl = NewLayout(doc, doc.Layers.CurrentLayer);
                if (showParsDialog)
                    new LayoutParametersDialog(wl).ShowModal(RUI.RhinoEtoApp.MainWindow);

                return wl;
            }

            return null;
        }

        /// <summary>
        /// FromArchive sets the backing field directly and attaches RaisePropertyChanged to the
        /// loaded parameters itself instead of using this setter.
        /// </summary>
        LayoutParameters _layoutPars;
        internal LayoutParameters LayoutPars
        {
            get { return _layoutPars; }
            set
            {
                SetNotifyListen(ref _layoutPars, value);
            }
        }

        #endregion

        /// <summary>
        /// New layouts always start with default parameters, so LayoutPars is not null before
        /// loading.
        /// </summary>
        public WireLayout()
        {
            LayoutPars = new LayoutParameters();
        }

        #region Wire Definition Management

        /// <summary>
        /// Returns the wiredefs in this layout
        /// </summary>
        internal List<WireDef> GetWireDefs()
        {
            // Scans every object in the document. Only objects placed directly on the
            // wire-definition layer, not on its sublayers, are considered, and those with no
            // WireDef data are skipped.
            List<WireDef> wireDefs = new List<WireDef>();
            foreach (RDo.RhinoObject rhObj in Doc.Objects.GetAllObjects())
            {
                if (rhObj.Attributes.LayerIndex == WireDefLayer.Index)
                {
                    WireDef wireDef = PlugInData.Load<WireDef>(rhObj);
                    if (wireDef != null)
                        wireDefs.Add(wireDef);
                }
            }
            return wireDefs;
        }
        #endregion

        #region Archivable
        public ArchivableDictionary ToArchive()
        {
            ArchivableDictionary archive = new ArchivableDictionary();

            // ObjId values are cast to Guid for storage, and GetGuid results are turned back into
            // ObjId when reading.
            archive.Set("Id", (Guid)_id);
            archive.Set("WireCrvLayerId", (Guid)_wireCrvLayerId);
            archive.Set("WirePolysrfLayerId", (Guid)_wirePolysrfLayerId);
            archive.Set("LayoutPars", LayoutPars);

            return archive;
        }
        public void FromArchive(ArchivableDictionary archive)
        {
            // The change flag is reset first; the setter calls in the mismatch branch below still
            // run after it.
            IsChanged = false;

            // The archived Id is only compared, never assigned, so the check is meaningful only if
            // Id is already set. A mismatch means the archive belongs to another layer, so both
            // associated ids are cleared and the getters create fresh layers.
            if ((ObjId)archive.GetGuid("Id") != _id)
            {
                WireCrvLayerId = null;
                WirePolysrfLayerId = null;
            }
            else
            {
                _wireCrvLayerId = archive.GetGuid("WireCrvLayerId");
                _wirePolysrfLayerId = archive.GetGuid("WirePolysrfLayerId");
            }

            _layoutPars =  archive.GetArchivable<LayoutParameters>("LayoutPars");
            _layoutPars.PropertyChanged += RaisePropertyChanged;
        }

        #endregion
    }
}
