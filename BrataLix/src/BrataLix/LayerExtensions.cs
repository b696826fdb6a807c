/*
 * Adds layers and moves document objects between layers, always going through the object's own
 * document layer table. The ObjId overload resolves a layer and defers to the Layer overload,
 * which writes the layer index into the attributes and commits.
 */
using System;

namespace BrataLix
{
    public static class LayerExtensions
    {
        /// <summary>
        /// Add a new layer with the given name and parent, return the added layer or null if it could not be added
        /// </summary>
        public static Rhino.DocObjects.Layer Add(this Rhino.DocObjects.Tables.LayerTable layers, string name, Guid parentLayerId = default(Guid))
        {
            var layer = new Rhino.DocObjects.Layer
            {
                Name = name,
                ParentLayerId = parentLayerId
            };
            // LayerTable.Add reports failure with -1; on success the layer is refetched by index
            // so the caller gets the table's instance.
            int index = layers.Add(layer);
            if (index == -1)
                return null;

            return layers.FindIndex(index);
        }

        public static bool ChangeLayer(this Rhino.DocObjects.RhinoObject obj, ObjId layerId)
        {
            var layer = obj.Document.Layers.FindId(layerId);
            // An unknown id gives null here, which the overload below turns into false without
            // touching the object.
            return ChangeLayer(obj, layer);
        }

        public static bool ChangeLayer(this Rhino.DocObjects.RhinoObject obj, Rhino.DocObjects.Layer layer)
        {
            if (layer == null)
                return false;

            obj.Attributes.LayerIndex = layer.Index;
            // Attribute edits stay local until CommitChanges, whose result is returned.
            return obj.CommitChanges();
        }

        public static Rhino.DocObjects.Layer Layer(this Rhino.DocObjects.RhinoObject obj)
        {
            return obj.Document.Layers.FindIndex(obj.Attributes.LayerIndex);
        }
    }
}
