/*
 * Runs a function with an object and its layer chain unlocked and visible, then restores the
 * object's own lock and hide state; layer states are restored by
 * LayerGlobalMethods.TemporaryUnlock.
 */
using System;

namespace BrataLix
{
    public static class RhinoObjectExtensionMethods
    {
        public static T TemporaryUnlock<T>(this Rhino.DocObjects.RhinoObject obj, Func<T> func)
        {

            var layer = obj.Layer();

            // When the layer index finds no layer, func is never run and default(T) is returned.
            if (layer == null)
                return default(T);

            // Each flag is read just before its change, so the finally block reapplies only what
            // this call altered.
            var wasLocked = obj.IsLocked;
            obj.Document.Objects.Unlock(obj, true);
            var wasHidden = obj.IsHidden;
            obj.Document.Objects.Show(obj, true);
            try
            {
                return LayerGlobalMethods.TemporaryUnlock(obj.Document, layer, func);
            }
            finally
            {
                // Restored even if func throws.
                if (wasLocked)
                    obj.Document.Objects.Lock(obj, true);
                if (wasHidden)
                    obj.Document.Objects.Hide(obj, true);
            }

        }
    }
}
