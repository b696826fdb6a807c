/*
 * Caches plug-in data objects and saves them into the user dictionary of a Rhino object's
 * attributes, or of a layer when no object has the id. Each entry is stored under AppPrefix plus
 * the data type's name, and its archive Version must appear in LoadableVersions before it is
 * loaded. Loaded instances are cached in Instances by type name and Guid, so repeated Load calls
 * return the same instance. Save writes the changed instances back and then clears the whole
 * cache. LoadableVersions is read without a null check, so it must be assigned before any load.
 */
using Eto.Forms;
using BrataLix;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.FileIO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace BrataLix
{
    /// <summary>
    /// The loaders set Id and Doc before calling FromArchive. IsChanged decides whether Save writes
    /// the instance back.
    /// </summary>
    public interface IPlugInData : INotifyPropertyChanged, IChangeTracking, IArchivable
    {
        ObjId Id { get; set; }
        RhinoDoc Doc { get; set; }
    }

    public static class PlugInData
    {
        #region Data administration methods

        public static string AppPrefix { get; set; }

        // Dictionary version must be registered here.
        public static List<int> LoadableVersions { get; set; }

        public static int CurrentVersion { get; set; }

        /// <summary>
        /// The outer key is the type name and the inner key is the object Guid. ObjId converts
        /// implicitly to Guid, and a null ObjId becomes Guid.Empty.
        /// </summary>
        private static Dictionary<string, Dictionary<Guid, IPlugInData>>
            Instances { get; } = new Dictionary<string, Dictionary<Guid, IPlugInData>>();

        private static T GetInstance<T>(ObjId obj_id)
            where T : class, IPlugInData
        {
            var type_name = typeof(T).Name;
            if (
                Instances.ContainsKey(type_name)
                && Instances[type_name].ContainsKey(obj_id))
            {
                return Instances[type_name][obj_id] as T;
            }
            return null;
        }

        /// <summary>
        /// Looks for an object first, and tries a layer with the same id only when no object
        /// matches and a doc is given. Returns null when there is no dictionary, when the key is
        /// missing, or when the version is not listed.
        /// </summary>
        public static ArchivableDictionary LoadArchive<T>(ObjId objId, RhinoDoc doc = null)
            where T : IPlugInData, new()
        {
            ArchivableDictionary dict = null;
            var obj = objId.Object();
            if (obj != null)
                dict = obj.Attributes.UserDictionary;
            if (obj == null && doc != null)
                dict = doc.Layers.FindId(objId)?.UserDictionary;
            if (dict == null)
                return null;
            // For example, an AppPrefix of "App" with type Beam gives the key "AppBeam".
            var keyName = AppPrefix + typeof(T).Name;
            ArchivableDictionary archiveData;
            if (!dict.TryGetDictionary(keyName, out archiveData))
                return null;
            if (!LoadableVersions.Contains(archiveData.Version))
                return null;
            return archiveData;
        }

        public static bool IsType<T>(ObjId obj_id, RhinoDoc doc = null)
            where T : class, IPlugInData, new()
        {
            // A cached instance counts as a match without reading any archive.
            if (GetInstance<T>(obj_id) != null)
                return true;
            return LoadArchive<T>(obj_id, doc) != null;
        }

        /// <summary>
        /// Load data either from instance registration or from archive.
        /// </summary>
        /// <typeparam name="T">PlugIn type.</typeparam>
        /// <param name="objId">Rhino id.</param>
        /// <param name="doc">Rhino document.</param>
        /// <returns>PlugIn instance.</returns>
        public static T Load<T>(this ObjId objId, RhinoDoc doc = null)
            where T : class, IPlugInData, new()
        {
            if (objId == null)
                return null;

            // The cache is checked first. Only on a miss is a T built from the archive and
            // registered.
            var instance = GetInstance<T>(objId);
            if (instance != null)
                return instance;

            var archiveData = LoadArchive<T>(objId, doc);
            if (archiveData == null)
                return null;

            instance = new T();
            instance.Id = objId;
            // For a layer id, Object() returns null, so Doc stays null unless a doc was passed in.
            if (doc == null)
                doc = objId.Object()?.Document;
            instance.Doc = doc;
            instance.FromArchive(archiveData);
            // Registering the instance lets later Loads return it and lets Save find it.
            RegisterInstance(instance);
            return instance;
        }

        /// <summary>
        /// Reads straight from the RhinoObject passed in, skipping the cache. The result is never
        /// registered, so Save will not write it back.
        /// </summary>
        public static T LoadDeleted<T>(RhinoObject obj)
            where T : class, IPlugInData, new()
        {
            var dict = obj.Attributes.UserDictionary;
            var keyName = AppPrefix + typeof(T).Name;
            ArchivableDictionary archiveData;
            if (!dict.TryGetDictionary(keyName, out archiveData))
                return null;
            if (!LoadableVersions.Contains(archiveData.Version))
                return null;
            var instance = new T();
            instance.Id = obj.Id;
            instance.Doc = obj.Document;
            instance.FromArchive(archiveData);
            return instance;
        }

        public static List<T> LoadAll<T>(RhinoDoc doc)
            where T : class, IPlugInData, new()
        {
            var instances = new List<T>();
            foreach (var obj in doc.Objects)
            {
                if (IsType<T>(obj) == false)
                    continue;

                // Load is called without a doc here, so each instance takes its Doc from its
                // object.
                instances.Add(Load<T>(obj));
            }
            return instances;
        }

        public static void Save(RhinoDoc doc)
        {
            void WriteError(ObjId obj_id)
            {
                RhinoApp.WriteLine(
                    $"Error: Cannot write data for object with ID {obj_id}.");
            }

            foreach (var keyValue in Instances)
            {
                var keyName = keyValue.Key;
                foreach (var instance in keyValue.Value.Values)
                {
                    // Unchanged instances are not written, but they are still dropped when the
                    // cache is cleared below.
                    if (instance.IsChanged)
                    {
                        var archive = instance.ToArchive();
                        // Stamps the archive with CurrentVersion. A later load accepts it only if
                        // that number is in LoadableVersions.
                        archive.Version = CurrentVersion;
                        var key = AppPrefix + keyName;
                        var obj = instance.Id.Object();
                        if (obj != null)
                        {
                            // Attributes are duplicated, changed, and then written back through
                            // ModifyAttributes. A failure at any step is reported and the instance
                            // is skipped.
                            var attributes = obj.Attributes.Duplicate();
                            if (attributes == null)
                                WriteError(instance.Id);
                            else if (!attributes.UserDictionary.Set(key, archive))
                                WriteError(instance.Id);
                            else if (!obj.Document.Objects.ModifyAttributes(obj, attributes, true))
                                WriteError(instance.Id);
                        }
                        else
                        {
                            // When no object exists, the id is looked up as a layer of the doc
                            // passed in. This step does not use the instance's own Doc.
                            var layer = doc.Layers.FindId(instance.Id);
                            if (layer != null)
                            {
                                layer.Color = layer.Color;
                                layer.UserDictionary.Set(key, archive);
                            }
                            else
                            {
                                WriteError(instance.Id);
                            }
                        }
                    }
                }
            }
            // Clearing the cache means the next Load rebuilds instances from the stored archives.
            // Instances still held elsewhere are no longer tracked.
            Instances.Clear();
        }

        /// <summary>
        /// Removes the cached instance, then the stored entry from the object or the layer. Returns
        /// the removed dictionary, or null if nothing was found or any step failed.
        /// </summary>
        public static ArchivableDictionary DeleteData<T>(this ObjId id, RhinoDoc doc = null)
            where T : IPlugInData
        {
            var key_name = typeof(T).Name;
            // The cache entry is removed before storage is touched, so it is dropped even when the
            // delete then fails.
            if (Instances.ContainsKey(key_name))
                Instances[key_name].Remove(id);

            var key = AppPrefix + typeof(T).Name;
            var obj = id.Object();
            if (obj != null)
            {
                var attributes = obj.Attributes.Duplicate();
                if (attributes == null)
                    return null;
                if (!attributes.UserDictionary.TryGetDictionary(key, out var dict))
                    return null;
                if (!attributes.UserDictionary.Remove(key))
                    return null;
                if (!obj.Document.Objects.ModifyAttributes(obj, attributes, true))
                    return null;
                return dict;
            }

            if (doc != null)
            {
                var layer = doc.Layers.FindId(id);
                if (layer != null)
                {
                    layer.Color = layer.Color;
                    if (!layer.UserDictionary.TryGetDictionary(key, out var dict))
                        return null;
                    if (!layer.UserDictionary.Remove(key))
                        return null;
                    return dict;
                }
            }

            return null;
        }

        public static void RegisterInstance(IPlugInData instance)
        {
            var key = instance.GetType().Name;
            if (!Instances.ContainsKey(key))
                Instances.Add(key, new Dictionary<Guid, IPlugInData>());
            // Dictionary.Add throws if this type already has an instance registered under the same
            // id. Load registers only after a cache miss.
            Instances[key].Add(instance.Id, instance);
        }
        #endregion Data administration methods
    }
}
