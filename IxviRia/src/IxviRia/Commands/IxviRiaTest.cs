using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization; // For languages
using System.IO; // For files and directories
using Rhino;
using Rhino.Collections; // For ArchivableDictionary
using Rhino.Commands;
using Rhino.DocObjects; // For ObjRef class and Object Type enum
using Rhino.Geometry;
using Rhino.Input; // For dealing with strings
using Rhino.Input.Custom; // For GetObject
using Eto.Drawing;
using Eto.Forms;
using BrataLix;
using BrataLix.LanmeBex;
using static System.Net.Mime.MediaTypeNames;

namespace IxviRia.Commands
{
    /// <summary>
    /// Run test procedures
    /// </summary>
    public class IxviRiaTest : Command
    {
        public override string EnglishName
        {
            get { return "IxviRiaTest"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Runs only this JSON test; the other procedures are called by hand.
            DalleMexJsonTests.PrettyPrintNestedDictAndList();

            return Result.Success;
        }
    }

    /// <summary>
    /// Test procedures for the plugin
    /// </summary>
    static class TestProcedures
    {
        /// <summary>
        /// Test if svae and retrieve enums from ArchivableDict works.
        /// </summary>
        public static void ArchivableDictEnumValues()
        {
            ArchivableDictionary dict = new ArchivableDictionary();

            // Enums can be saved to an ArchivableDictionary but
            // upon retrieval need to be typecast to the proper type.
            dict.SetEnumValue(BondType.BallBond);
            // Written with no key; the Remove below suggests the key is the enum's type name.
            RhinoApp.WriteLine(dict.GetEnumValue<BondType>().ToString());

            // However, this type can be changed after storage
            // because enums are saved in the dict as simple integers.
            dict.Remove("BondType");
            // The key now holds a string, and GetEnumValue is asked to turn it back into the enum.
            dict.Set("BondType", "BallBond");
            RhinoApp.WriteLine(dict.GetEnumValue<BondType>().ToString());
        }

        /// <summary>
        /// Test lowest bit depth numerical data types that can be saved
        /// to an ArchivableDictionary.
        /// </summary>
        public static void ArchivableDictDataTypes()
        {
            // The goal is to tell if downcasting is possible,
            // i.e. saving a Float but retrieving a Double.

            ArchivableDictionary dict = new ArchivableDictionary();
            dict.Version = 20220313;

            // Floats
            dict.Set("single", 3.14f);
            dict.Set("double", 3.14);

            // Signed ints
            dict.Set("Int16", (Int16)16);
            dict.Set("Int32", (Int32)32);
            dict.Set("Int64", (Int64)64);

            // Unsigned ints
            dict.Set("UInt16", (UInt16)16);
            dict.Set("UInt32", (UInt32)32);

            // Signed bytes
            dict.Set("SByte", (SByte)8);
            dict.Set("Byte", (Byte)8);

            // Untyped ints
            dict.Set("SByte", (SByte)8);

            // Nontypical atomic data types
            dict.Set("Guid", new Guid());
            // A nested dictionary is stored as a value to see how it lists.
            dict.Set("Dict", new ArchivableDictionary());

            // Compound data types
            dict.Set("Vector3D", new Vector3d());

            // Bool and strings
            dict.Set("Boolean", true);
            dict.Set("String", "Alex");

            // Enums
            dict.SetEnumValue(BondType.BallBond);

            // Prints each key with the runtime type it was stored as.
            for (int i = 0; i < dict.Keys.Count; i++)
            {
                string k = dict.Keys.ElementAt(i);
                RhinoApp.Write("Key:\"" + k + "\", ");
                RhinoApp.Write("Type: " + dict[k].GetType().ToString() + ", ");
                RhinoApp.WriteLine("Value: " + dict[k].ToString());
            }

            // Floats
            for (int i = 0; i < dict.Keys.Count; i++)
            {
                string k = dict.Keys.ElementAt(i);
                RhinoApp.Write("Key:\"" + k + "\", ");
                RhinoApp.Write("TryGetInteger: " + dict.TryGetInteger(k, out int int32).ToString() + ", ");
                RhinoApp.Write("TryGetDouble: " + dict.TryGetDouble(k, out double double64).ToString() + ", ");
                RhinoApp.WriteLine("TryGetFloat: " + dict.TryGetFloat(k, out float float32).ToString());
            }
        }
    }

    /// <summary>
    /// Test procedures for the json classes
    /// </summary>
    static class DalleMexJsonTests
    {
        /// <summary>
        /// Print a list of mixed values.
        /// </summary>
        public static void MixedValuesToJson()
        {
            DalleMexJsonList list = new DalleMexJsonList();
            list.Add(new DalleMexJsonDouble(3.14));
            list.Add(3d);
            list.Add(null);
            list.Add(true);
            list.Add("asdf");

            DalleMexJsonDict dict = new DalleMexJsonDict();
            dict.Add("a double", 7.99);
            dict.Add("a null value", null);
            dict.Add("a string", "hello json");

            RhinoApp.WriteLine(list.ToJson(4));
        }

        /// <summary>
        /// Print a short list and a list that is too long for a single line.
        /// </summary>
        public static void ListToJson()
        {
            DalleMexJsonList list = new DalleMexJsonList() { 3.14, "asdf", null };
            RhinoApp.WriteLine(list.ToJson(4));

            list.Add("A very long string forces the list to be printed on multiple lines.");
            RhinoApp.WriteLine(list.ToJson(4));
        }

        /// <summary>
        /// Print a dict with different pretty lengths.
        /// </summary>
        public static void DictToJsonTestPrettyLength()
        {
            DalleMexJsonDict dict = new DalleMexJsonDict() { { "pi", 3.14 }, { "name", "Wolfgang" } };
            // Negative indents are tried to see how they format.
            RhinoApp.WriteLine(dict.ToJson(-2));

            // Lengths 32 and 31 are tried to find where the dict stops fitting on one line.
            DalleMexJson.PrettyLength = 32;
            RhinoApp.WriteLine(dict.ToJson(4));

            DalleMexJson.PrettyLength = 31;
            RhinoApp.WriteLine(dict.ToJson(4));
        }

        /// <summary>
        /// Print a dict that holds a list, before and after the list grows.
        /// </summary>
        public static void PrettyPrintNestedDictAndList()
        {
            DalleMexJsonDict dict = new DalleMexJsonDict() { { "pi", 3.14 }, { "name", "Wolfgang Amadeus Mozart" } };

            DalleMexJsonList list = new DalleMexJsonList();
            list.Add(3.14);
            list.Add("asdf");
            list.Add(null);
            dict.Add("List", list);

            // Indents of -2, -1 and 4 show how the formats differ for a nested value.
            RhinoApp.WriteLine(dict.ToJson(-2));
            RhinoApp.WriteLine(dict.ToJson(-1));
            RhinoApp.WriteLine(dict.ToJson(4));

            // Makes the inner list longer so it has to print on several lines.
            list.Add(3.14);
            list.Add("asdf");
            list.Add(null);
            list.Add(3.14);
            list.Add("asdf");
            list.Add(null);
            RhinoApp.WriteLine(dict.ToJson(4));
        }
    }
}
