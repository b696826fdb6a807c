/*
 * Defers wire maintenance to the end of each Rhino command. While a command runs, transform and
 * replace events record ids of confirmed wire definitions, deletions queue the curve and
 * polysurface ids belonging to a deleted definition, and additions, undeletes and layer changes
 * queue definitions for rebuilding. When anything is queued, OnEndCommand deletes the queued
 * components, calls UpdateWire on the queued definitions, saves plug-in data and clears its
 * collections. Object-change listening is switched off during Open and during OnEndCommand's own
 * edits, and an Idle handler turns wire points back on after Open or Escape.
 */
using BrataLix;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;


namespace IxviRia
{
    internal static class EventHandling
    {
        /// <summary>
        /// Backing flag for ListenRhinoObjectChanges; the setter compares against it so each
        /// handler is attached at most once.
        /// </summary>
        private static bool listenRhinoObjectChanges = false;
        /// <summary>
        /// Ids confirmed as wire definitions during the current command; OnAddOrUndelete accepts a
        /// re-added object whose result.ArchId is in this set even when it is not a valid wire
        /// definition.
        /// </summary>
        private static HashSet<Guid> VerifiedWireDefIds { get; } = new HashSet<Guid>();
        private static HashSet<Guid> ToUpdate { get; } = new HashSet<Guid>();
        /// <summary>
        /// Maps a deleted definition's id to its curve and polysurface ids, which OnEndCommand
        /// deletes.
        /// </summary>
        private static Dictionary<Guid, Guid[]> ToDelete { get; } = new Dictionary<Guid, Guid[]>();
        internal static void InitializeEventHandling()
        {
            ListenRhinoObjectChanges = true;
            Command.BeginCommand += OnBeginCommand;
            Command.EndCommand += OnEndCommand;
            RhinoApp.Idle += OnIdle;
        }
        static void OnBeginCommand(object? sender, CommandEventArgs e)
        {
            if (e.CommandEnglishName == "Open")
            {
                ListenRhinoObjectChanges = false;
                // Wire points are turned back on once the opened file has settled. Removing first
                // keeps a single subscription while the setting is off.
                RhinoApp.Idle -= OnIdle;
                RhinoApp.Idle += OnIdle;
            }
        }
        /// <summary>
        /// When KeepWirePointsOn is set, it turns on wire points in the active document, redraws
        /// and then unsubscribes itself, so it runs once per subscription.
        /// </summary>
        static void OnIdle(object? sender, EventArgs e)
        {
            if (!IxviRia.DocumentData.DocData.KeepWirePointsOn)
                return;
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            WireDef.WirePointsOn(doc);
            doc.Views.Redraw();
            RhinoApp.Idle -= OnIdle;
        }
        internal static bool ListenRhinoObjectChanges
        {
            get { return listenRhinoObjectChanges; }
            set
            {
                // Returning on an unchanged value keeps handlers from being added twice, which
                // would make each event run twice.
                if (listenRhinoObjectChanges == value)
                    return;
                if (value)
                {
                    listenRhinoObjectChanges = true;
                    RhinoDoc.BeforeTransformObjects += OnBeforeTransformObjects;
                    RhinoDoc.ReplaceRhinoObject += OnReplaceRhinoObject;
                    RhinoDoc.DeleteRhinoObject += OnDelete;
                    RhinoDoc.AddRhinoObject += OnAddOrUndelete;
                    RhinoDoc.UndeleteRhinoObject += OnAddOrUndelete;
                    RhinoDoc.ModifyObjectAttributes += OnModifyObjectAttributes;
                    RhinoApp.EscapeKeyPressed += OnEscapeKeyPressed;
                    RhinoDoc.DeselectAllObjects += OnDeselectAllObjects;
                }
                else
                {
                    listenRhinoObjectChanges = false;
                    RhinoDoc.BeforeTransformObjects -= OnBeforeTransformObjects;
                    RhinoDoc.ReplaceRhinoObject -= OnReplaceRhinoObject;
                    RhinoDoc.DeleteRhinoObject -= OnDelete;
                    RhinoDoc.AddRhinoObject -= OnAddOrUndelete;
                    RhinoDoc.UndeleteRhinoObject -= OnAddOrUndelete;
                    RhinoDoc.ModifyObjectAttributes -= OnModifyObjectAttributes;
                    RhinoApp.EscapeKeyPressed -= OnEscapeKeyPressed;
                    RhinoDoc.DeselectAllObjects -= OnDeselectAllObjects;
                }
            }
        }
        /// <summary>
        /// Marks wire definitions before a transform, so the objects that replace them count as
        /// verified in OnAddOrUndelete.
        /// </summary>
        static void OnBeforeTransformObjects(object? sender, RhinoTransformObjectsEventArgs e)
        {
            foreach (RhinoObject rhObj in e.Objects)
            {
                if (WireDef.IsWireDef(rhObj, out WireDef.IsWireDefResult result))
                    VerifiedWireDefIds.Add(rhObj.Id);
            }
        }
        static void OnReplaceRhinoObject(object? sender, RhinoReplaceObjectEventArgs e)
        {
            if (!VerifiedWireDefIds.Contains(e.ObjectId) && WireDef.IsWireDef(e.ObjectId, out WireDef.IsWireDefResult result))
                VerifiedWireDefIds.Add(e.ObjectId);
        }
        /// <summary>
        /// Escape re-arms the Idle handler so wire points come back on; removing first keeps one
        /// subscription.
        /// </summary>
        static void OnEscapeKeyPressed(object? sender, EventArgs e)
        {
            RhinoApp.Idle -= OnIdle;
            RhinoApp.Idle += OnIdle;
        }
        /// <summary>
        /// Deselecting all drops any pending Idle handler, so wire points are not turned back on.
        /// </summary>
        static void OnDeselectAllObjects(object? sender, RhinoDeselectAllObjectsEventArgs e)
        {
            RhinoApp.Idle -= OnIdle;
        }
        static void OnDelete(object? sender, RhinoObjectEventArgs e)
        {
            if (e.TheObject == null)
                return;
            RhinoDoc doc = e.TheObject.Document;
            if (doc == null)
                return;
            if (doc.UndoActive || doc.RedoActive) // event gets raised before any undo/redo actions
                return;
            // Reads the wire definition stored on the object being deleted; objects without one
            // are ignored.
            WireDef? wireDef = BrataLix.PlugInData.LoadDeleted<WireDef>(e.TheObject);
            if (wireDef == null)
                return;
            Guid[] componentIds = { (Guid)wireDef.WireCrvId, (Guid)wireDef.WirePolysrfId };
            // Component deletion waits for OnEndCommand; keying by the definition's id lets an
            // undelete in the same command cancel it.
            ToDelete.Add(e.ObjectId, componentIds);
            BrataLix.PlugInData.Save(doc);
        }
        static void OnAddOrUndelete(object? sender, RhinoObjectEventArgs e)
        {
            RhinoDoc doc = e.TheObject.Document;
            if (doc.UndoActive || doc.RedoActive) // event gets raised before any undo/redo actions
                return;
            WireDef.IsWireDef(e.TheObject, out WireDef.IsWireDefResult result);
            if (!result.IsWireDef)
                return;
            ToDelete.Remove(e.ObjectId); // in case we were recovering from undo delete
            // Only valid definitions, or ones marked during a transform, are queued for
            // rebuilding.
            if (result.IsValidWireDef || VerifiedWireDefIds.Contains((Guid)result.ArchId))
            {
                ToUpdate.Add(e.ObjectId);
            }
        }
        static void OnModifyObjectAttributes(object? sender, RhinoModifyObjectAttributesEventArgs e)
        {
            RhinoDoc? doc = e.Document;
            if (doc.UndoActive || doc.RedoActive) // event gets raised before any undo/redo actions
                return;
            if (!WireDef.IsWireDef(e.RhinoObject.Id, out WireDef.IsWireDefResult result))
                return;
            // Only a layer change queues a rebuild; other attribute edits leave the wire as it is.
            if (e.NewAttributes.LayerIndex == e.OldAttributes.LayerIndex)
                return;
            ToUpdate.Add(e.RhinoObject.Id);
        }
        static void OnEndCommand(object? sender, CommandEventArgs e)
        {
            if (e.CommandEnglishName == "Open")
                ListenRhinoObjectChanges = true;

            // With nothing queued, the license check, redraw and save are skipped.
            if (ToDelete.Count == 0 && ToUpdate.Count == 0)
                return;

            // Without a license, all work queued during this command is discarded rather than
            // carried to the next command.
            if (!IxviRia.License.CheckLicense(true))
            {
                ToDelete.Clear();
                ToUpdate.Clear();
                VerifiedWireDefIds.Clear();
                return;
            }

            ListenRhinoObjectChanges = false; // BEFORE removing and replacing wire definitions - we do not want AddRhinoObject/ UndeleteRhinoObject event handling since we are already handling it

            // Components are deleted before definitions are updated; the quiet and ignore-modes
            // flags remove locked or hidden components too.
            foreach (KeyValuePair<Guid, Guid[]> pair in ToDelete)
            {
                foreach (Guid componentId in pair.Value)
                {
                    ObjId? componentObjId = componentId;
                    if (componentObjId == null)
                        continue;
                    RhinoObject? componentRhObj = componentObjId.Object();
                    if (componentRhObj == null)
                        continue;
                    componentRhObj.Document.Objects.Delete(componentRhObj, true, true);
                }
            }
            ToDelete.Clear();

            foreach (Guid id in ToUpdate)
            {
                WireDef? wireDef = BrataLix.PlugInData.Load<WireDef>(id, null);
                wireDef?.UpdateWire();
            }
            ToUpdate.Clear();
            e.Document.Views.Redraw();
            // Verified ids hold for a single command, so they are cleared along with the queues.
            VerifiedWireDefIds.Clear();
            BrataLix.PlugInData.Save(e.Document);
            ListenRhinoObjectChanges = true;
        }
    }




}
