/*
 * Enumerates document objects with hidden and locked ones explicitly included; other enumerator
 * settings keep their defaults.
 */
using System.Collections.Generic;

namespace BrataLix
{
    public static class ObjectTableExtensions
    {
        public static IEnumerable<Rhino.DocObjects.RhinoObject>  GetAllObjects(this Rhino.DocObjects.Tables.ObjectTable ot)
        {
            var objSettings = new Rhino.DocObjects.ObjectEnumeratorSettings();
            objSettings.HiddenObjects = true;
            objSettings.LockedObjects = true;
            return ot.GetObjectList(objSettings);
        }
    }
}
