using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataLix
{
    public static class LayerGlobalMethods
    {
        /// <summary>
        /// This function will recursively unlock and un hide layers to *guarantee* that locked objects in locked layers will be accessible, then restore the
        /// state of the document after execution. This is much more performant then applying a filter to each call of RhinoDoc.Objects.GetObjectList().  If your
        /// app modifies lock and hide states of objects in RhinoDoc.Objects, it's up to you to make some judgement about wether to muck with RhinoDoc.Layers or not.
        /// its likely you should do it , but i didn't want to make up rules that might not apply to everyone.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="doc"></param>
        /// <param name="layer"></param>
        /// <param name="func"></param>
        /// <returns></returns>
        public static T TemporaryUnlock<T>(Rhino.RhinoDoc doc, Layer layer, Func<T> func)
        {
            var layers = new List<LayerLockStatus>();

            // Walks from the given layer up to the root so every ancestor that could lock the
            // object is recorded.
            for (; layer != null; layer = doc.Layers.FindId(layer.ParentLayerId))
                layers.Add(new LayerLockStatus(layer));

            // Unlocking runs from root to leaf, and restoring runs in reverse, leaf to root, so
            // each layer gets its own saved state.
            layers.Reverse();

            foreach (var l in layers)
                l.Unlock();

            // The layers are restored even if func throws.
            try
            {
                return func();
            }
            finally
            {
                layers.Reverse();

                foreach (var l in layers)
                    l.Restore();
            }
        }

        private class LayerLockStatus
        {
            private readonly Layer Layer;
            private readonly bool IsLocked;
            private readonly bool PersistantLocking;

            internal LayerLockStatus(Layer layer)
            {
                Layer = layer;
                IsLocked = layer.IsLocked;
                // Persistent locking is saved as well, since clearing IsLocked alone may leave the
                // layer locked through the parent chain.
                PersistantLocking = layer.GetPersistentLocking();
            }

            internal void Restore()
            {
                Layer.IsLocked = IsLocked;
                Layer.SetPersistentLocking(PersistantLocking);
            }

            internal void Unlock()
            {
                Layer.IsLocked = false;
                Layer.SetPersistentLocking(false);
            }
        }


    }
}
