/*
 * Extension and output helpers. MoveToUnlinkedLayer moves a document object onto a sibling layer
 * named after a base layer plus " - unlinked", creating that layer when needed. Print writes a
 * prefixed line to the Rhino command line.
 */
using BrataLix;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxviRia
{
    static class Helpers
    {
        /// <summary>
        /// The base layer defaults to the object's own layer; for base "Wires" the target is "Wires
        /// - unlinked" under the same parent, or at the root when the base has no parent. Names are
        /// matched with an exact, case-sensitive comparison.
        /// </summary>
        internal static void MoveToUnlinkedLayer(this ObjId id, Layer? baseLayer = null)
        {
            RhinoObject? rhObj = id.Object();
            if (rhObj == null)
                return;
            if (baseLayer == null)
            {
                baseLayer = rhObj.Layer();
                if (baseLayer == null)
                    return;
            }
            Layer? parentLayer = rhObj.Document.Layers.FindId(baseLayer.ParentLayerId);
            IEnumerable<Layer> siblings;
            if (parentLayer != null)
                siblings = parentLayer.GetChildren() ?? new Layer[0];
            else
                siblings = rhObj.Document.Layers.Where(layer => layer.ParentLayerId == Guid.Empty);
            string unlinkedLayerName = baseLayer.Name + " - unlinked";
            Layer? unlinkedLayer = null;
            foreach (Layer layer in siblings)
            {
                if (layer.Name == unlinkedLayerName)
                {
                    unlinkedLayer = layer;
                    break;
                }
            }
            if (unlinkedLayer == null)
            {
                if (parentLayer != null)
                    unlinkedLayer = new Layer() { Name = unlinkedLayerName, ParentLayerId = parentLayer.Id };
                else
                    unlinkedLayer = new Layer() { Name = unlinkedLayerName };
                int layerIndex = rhObj.Document.Layers.Add(unlinkedLayer);
                // If Rhino rejects the new layer, the object stays where it is.
                if (layerIndex < 0)
                    return;
                // Reads the layer back from the table so ChangeLayer receives the document's own
                // entry.
                unlinkedLayer = rhObj.Document.Layers[layerIndex];
            }
            rhObj.ChangeLayer(unlinkedLayer);
        }
        internal static void Print(string message)
        {
            RhinoApp.WriteLine("IxviRia: " + message);
        }
    }
}
