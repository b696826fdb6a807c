/*
 * Holds per-document IxviRia settings: named wire templates, the template chosen for new wires,
 * display toggles and a unit-length up vector. A single static instance, DocData, is built with
 * default templates when the type is first used. It is rebuilt whenever Rhino begins opening a
 * document that is neither merged nor referenced. ToArchive and FromArchive round-trip these
 * settings through an ArchivableDictionary, leaving out the factory-defaults template, which
 * FromArchive recreates from code.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;
using BrataLix;

namespace IxviRia
{
    class DocumentData : BrataLix.IArchivable
    {
        /// <summary>
        /// Keyed by template name; NewDocument sets TemplateForNewWires to one of these keys.
        /// </summary>
        internal Dictionary<string, WireTemplate> WireTemplates { get; set; } = new Dictionary<string, WireTemplate>();
        internal const string FACTORY_DEFAULTS = "Factory Defaults";
        internal string? TemplateForNewWires { get; set; }
        internal bool DrawWireCrv { get; set; } = true;
        internal bool DrawWirePolysrf { get; set; } = true;
        internal bool KeepWirePointsOn { get; set; } = true;
        Vector3d up = Vector3d.ZAxis;
        /// <summary>
        /// The setter stores a unit-length copy, so assigning (0, 0, 2) yields (0, 0, 1).
        /// </summary>
        internal Vector3d Up
        {
            get => up; set
            {
                up = value;
                up.Unitize();
            }
        }

        internal static DocumentData DocData;

        static DocumentData()
        {
            DocData = NewDocument();
            RhinoDoc.BeginOpenDocument += ResetDocumentData;
        }
        /// <summary>
        /// A merged or referenced open keeps the current settings; only a plain open starts again
        /// from defaults.
        /// </summary>
        static void ResetDocumentData(object? sender, Rhino.DocumentOpenEventArgs e)
        {
            if (!e.Merge && !e.Reference)
                DocData = NewDocument();
        }
        /// <summary>
        /// Builds three templates: the factory defaults, the built-in IxviRia 1.0 set, and a
        /// separate factory-default copy named Template 1 that becomes the template for new wires.
        /// </summary>
        static DocumentData NewDocument()
        {
            DocumentData retVal = new DocumentData();
            retVal.WireTemplates.Add(FACTORY_DEFAULTS, WireTemplate.FactoryDefaults());
            retVal.WireTemplates.Add("IxviRia 1.0", WireTemplate.IxviRia_1_0());
            retVal.TemplateForNewWires = "Template 1";
            retVal.WireTemplates.Add(retVal.TemplateForNewWires, WireTemplate.FactoryDefaults());
            return retVal;
        }

        #region IArchivable
        public ArchivableDictionary ToArchive()
        {
            ArchivableDictionary d = new ArchivableDictionary(BrataLix.PlugInData.CurrentVersion);
            ArchivableDictionary templates = new ArchivableDictionary(BrataLix.PlugInData.CurrentVersion);
            foreach (var pair in WireTemplates)
            {
                // Factory defaults are not written because FromArchive rebuilds them and skips
                // that key on load.
                if (pair.Key == FACTORY_DEFAULTS)
                    continue;
                templates.Set(pair.Key, pair.Value);
            }
            d.Set("WireTemplates", templates);
            d.Set("TemplateForNewWires", TemplateForNewWires);
            d.Set("Up", Up);
            d.Set("DrawWireCrv", DrawWireCrv);
            d.Set("DrawWirePolysrf", DrawWirePolysrf);
            d.Set("KeepWirePointsOn", KeepWirePointsOn);
            return d;
        }
        public void FromArchive(ArchivableDictionary archive)
        {
            // Clearing drops the built-in "IxviRia 1.0" template unless the archive itself
            // contains it.
            WireTemplates.Clear();
            WireTemplates.Add(FACTORY_DEFAULTS, WireTemplate.FactoryDefaults());
            var templates = archive.GetDictionary("WireTemplates");
            foreach (string key in templates.Keys)
            {
                if (key == FACTORY_DEFAULTS)
                    continue;
                WireTemplates.Add(key, templates.GetArchivable<WireTemplate>(key));
            }
            TemplateForNewWires = archive.GetString("TemplateForNewWires");
            Up = archive.GetVector3d("Up");
            DrawWireCrv = archive.GetBool("DrawWireCrv");
            DrawWirePolysrf = archive.GetBool("DrawWirePolysrf");
            KeepWirePointsOn = archive.GetBool("KeepWirePointsOn");
        }
        #endregion IArchivable
    }
}
