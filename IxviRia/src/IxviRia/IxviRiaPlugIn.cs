/*
 * Registers the plug-in with Rhino at startup, sets up shared version values and event handling
 * when it loads, and saves and restores the per-document data block inside .3dm files. Rhino
 * builds the single instance, whose constructor publishes Instance for the settings code. OnLoad
 * has to run before any document is read or written, because WriteDocument stamps its archive with
 * the version number set there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.FileIO;
using Rhino.PlugIns;
using System.IO;
using Rhino.UI;
using Eto.Forms;
using IxviRia.Views;
using Rhino.Collections;
using BrataLix;
using SKM.V3.Models;

namespace IxviRia
{
    ///<summary>
    /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
    /// class. DO NOT create instances of this class yourself. It is the
    /// responsibility of Rhino to create an instance of this class.</para>
    ///</summary>
    public class IxviRiaPlugIn : Rhino.PlugIns.PlugIn
    {
        public IxviRiaPlugIn()
        {
            // Instance is set here, before OnLoad, so PlugInSettings can reach Settings through it
            // from the very first call.
            Instance = this;
        }

        ///<summary>Gets the only instance of the IxviRiaPlugIn plug-in.</summary>
        public static IxviRiaPlugIn Instance { get; private set; }

        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            // If the assembly version differs from the stored one (ignoring case), the saved
            // toolbar layout file for this plug-in is removed. The new version is then recorded,
            // so the deletion does not repeat on later starts.
            if (string.Compare(this.Version, PlugInSettings.PlugInVersion, StringComparison.OrdinalIgnoreCase) != 0)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                // Example: with ExeVersion 7 the path ends in \McNeel\Rhinoceros\7.0\UI\Plug-ins\
                // followed by the assembly name and .rui.
                sb.Append($"\\McNeel\\Rhinoceros\\{Rhino.RhinoApp.ExeVersion}.0\\UI\\Plug-ins\\");
                sb.Append(Assembly.GetName().Name + ".rui");
                string fileName = sb.ToString();
                if (File.Exists(fileName))
                {
                    // A failed delete is ignored so that loading still succeeds, and the version
                    // is stored anyway.
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch { }
                }
                PlugInSettings.PlugInVersion = Version;
            }

            // CurrentVersion also drives PlugInSettings.Update: raising this number clears the
            // stored license key, the license and the agreement acceptance on the next settings
            // read.
            PlugInData.CurrentVersion = 20201121;
            PlugInData.LoadableVersions = new List<int>() { 20200823, PlugInData.CurrentVersion };
            PlugInData.AppPrefix = "IxviRia";
            EventHandling.InitializeEventHandling();
            return LoadReturnCode.Success;
        }

        public override PlugInLoadTime LoadTime => PlugInLoadTime.AtStartup;

        protected override bool ShouldCallWriteDocument(FileWriteOptions options) => true;

        protected override void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
        {
            // Only new and opened documents restore data; any other read mode, such as import,
            // leaves the current DocumentData untouched.
            if (!options.NewMode && !options.OpenMode) return;
            ArchivableDictionary dictionary = archive.ReadDictionary();
            if (dictionary == null) return;
            // The key must match the one written in WriteDocument. If the entry is missing, the
            // DocData already held stays in place.
            var docData = dictionary.GetArchivable<DocumentData>("DocData");
            if (docData != null)
            {
                DocumentData.DocData = docData;
            }
        }

        protected override void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
        {
            // Saves that are geometry-only or exclude user data carry no DocData block.
            if (options.WriteGeometryOnly) return;
            if (!options.WriteUserData) return;

            var dictionary = new ArchivableDictionary();
            dictionary.Version = PlugInData.CurrentVersion;
            dictionary.Set("DocData", DocumentData.DocData);
            archive.WriteDictionary(dictionary);
        }

        protected override void DocumentPropertiesDialogPages(RhinoDoc doc, List<OptionsDialogPage> pages)
        {
            pages.Add(new IxviRiaOptionsDialogPage(doc));
        }
    }
}
