/*
 * Converts objects to and from Rhino ArchivableDictionary trees and back again. Objects that
 * implement IArchivable build and read their own dictionaries. The extension methods nest those
 * dictionaries under a key, which defaults to the type name, or to the type name plus "Array" for
 * arrays. Arrays and Vector3d sequences are stored as a child dictionary whose keys are "0", "1",
 * "2" and so on, so readers take its Count and fetch each entry by its index string.
 * CloneArchivable copies an object by passing its archive back through FromArchive.
 */
using Rhino.Collections;
using Rhino.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BrataLix
{
    public interface IArchivable
	{
		ArchivableDictionary ToArchive();
		void FromArchive(ArchivableDictionary archive);
	}

	public static class ArchivableExtensions
	{
		#region Archivable extension methods

		#region Set methods

		public static void Set(this ArchivableDictionary dict, string key, IArchivable archivable)
		{
			dict.Set(key, archivable.ToArchive());
		}

		/// <summary>
		/// The key is the runtime type name, so the parameterless GetArchivable&lt;T&gt; finds this
		/// entry only when T has that same name.
		/// </summary>
		public static void Set(this ArchivableDictionary dict, IArchivable archivable)
		{
            var key = archivable.GetType().Name;
			dict.Set(key, archivable);
		}

		public static void Set(this ArchivableDictionary dict, string key, IArchivable[] archivables)
		{
			var dicts = new ArchivableDictionary[archivables.Length];
			for (int i = 0; i < dicts.Length; ++i)
				dicts[i] = archivables[i].ToArchive();
			dict.Set(key, dicts);
		}

		public static void Set(this ArchivableDictionary dict, IArchivable[] archivables)
		{
            // The key comes from the first element, for example "BeamArray" for Beam elements. An
            // empty array throws IndexOutOfRangeException here.
            var key = archivables[0].GetType().Name + "Array";
			dict.Set(key, archivables);
		}

		/// <summary>
		/// Each dictionary goes under its index string, so three dictionaries are stored as "0",
		/// "1" and "2" inside one child dictionary.
		/// </summary>
		public static void Set(this ArchivableDictionary dict, string key, ArchivableDictionary[] dicts)
		{
			var aryDict = new ArchivableDictionary();
			for (int i = 0; i < dicts.Length; ++i)
				aryDict.Set(i.ToString(), dicts[i]);
			dict.Set(key, aryDict);
		}

		/// <summary>
		/// Assumes the keys run without gaps from "0" to Count-1, as written by the array Set
		/// above.
		/// </summary>
		public static ArchivableDictionary[] GetDictionaries(this ArchivableDictionary dict, string key)
		{
			var aryDict = dict.GetDictionary(key);
			var dicts = new ArchivableDictionary[aryDict.Count];
			for (int i = 0; i < aryDict.Count; ++i)
				dicts[i] = aryDict.GetDictionary(i.ToString());
			return dicts;
		}

		#endregion Set methods

		#region Vector3d List

		/// <summary>
		/// Uses the same index-string layout as the dictionary arrays, numbering the vectors in the
		/// order the sequence yields them.
		/// </summary>
		public static void Set(this ArchivableDictionary dict, string key, IEnumerable<Vector3d> vector3dlist)
		{
			var dictVectorlist = new ArchivableDictionary();
			int idx = 0;
			foreach (var element in vector3dlist)
				dictVectorlist.Set((idx++).ToString(), element);

			dict.Set(key, dictVectorlist);
		}

		public static List<Vector3d> GetVector3dList(this ArchivableDictionary dict, string key)
		{
			var dictVector3dlist = dict.GetDictionary(key);
			var list = new List<Vector3d>();
			for (int i = 0; i < dictVector3dlist.Count; ++i)
				list.Add(dictVector3dlist.GetVector3d(i.ToString()));
			return list;
		}

		#endregion Vector3d List

		#region Get methods

		/// <summary>
		/// Returns default(T), which is null for class types, when the key holds no dictionary. A
		/// new T is constructed even in that case.
		/// </summary>
		public static T GetArchivable<T>(this ArchivableDictionary dict, string key)
			where T : IArchivable, new()
		{
			var c = new T();
			if (dict.TryGetDictionary(key, out var dictArchivable))
			{
				c.FromArchive(dictArchivable);
				return c;
			}

			return default(T);
		}

		public static T GetArchivable<T>(this ArchivableDictionary dict)
			where T : IArchivable, new()
		{
            var key = typeof(T).Name;
			return dict.GetArchivable<T>(key);
		}

		/// <summary>
		/// Reads the layout written by Set(key, IArchivable[]), building one new T for each stored
		/// entry and filling it through FromArchive.
		/// </summary>
		public static T[] GetArchivables<T>(this ArchivableDictionary dict, string key)
			where T : IArchivable, new()
		{
			var dicts = dict.GetDictionaries(key);
			var archivables = new T[dicts.Length];
			for (int i = 0; i < dicts.Length; ++i)
			{
				archivables[i] = new T();
				archivables[i].FromArchive(dicts[i]);
			}
			return archivables;
		}

		public static T[] GetArchivables<T>(this ArchivableDictionary dict)
			where T : IArchivable, new()
		{
			var key = typeof(T).Name + "Array";
			return dict.GetArchivables<T>(key);
		}

		#endregion Get methods

		/// <summary>
		/// The copy is made by a round trip: ToArchive, Clone on that archive, then FromArchive on
		/// a fresh T.
		/// </summary>
		public static T CloneArchivable<T>(this T archivable) where T : IArchivable, new()
		{
			var dict = archivable.ToArchive().Clone();
			var clone = new T();
			clone.FromArchive(dict);
			return clone;
		}

		#endregion Archivable extension methods
	}
}
