/*
 * Scans a Rhino document for wire objects whose plug-in data is inconsistent and, if any are
 * found, shows a modal dialog asking how to handle each kind. The constructor sorts objects into
 * three lists: WireDef data that fails validation, WireCrv objects whose master WireDef is missing
 * or does not point back, and WirePolysrf objects in the same state. Only the non-empty lists get
 * a radio group. On OK, each list is walked and its group's chosen action is applied before the
 * dialog closes; Cancel closes without touching the document.
 */
using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using BrataLix;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Collections;

namespace IxviRia.Views
{
    /// <summary>
    /// Dialog that both detects the problem objects and applies the user's choices; all work
    /// happens inside the constructor call.
    /// </summary>
    class UpdateWiresDialog : DialogStorePos
    {
        /// <summary>
        /// Constructing this dialog blocks until the user closes it, because ShowModal is called
        /// from here. Callers read the three lists after construction to see what was found.
        /// </summary>
        internal UpdateWiresDialog(RhinoDoc doc)
        {
            // Defaults favour repair: revert for modified WireDefs, convert for unlinked pieces.
            ExternallyModifiedRBL = new DescribedEnumRBL<ExternallyModifiedOptions>
            {
                Orientation = Orientation.Vertical,
                Spacing = ViewDefaults.Spacing,
                SelectedEnumValue = ExternallyModifiedOptions.RevertModifications
            };
            UnlinkedWireCrvRBL = new DescribedEnumRBL<UnlinkedObjectOptions>
            {
                Orientation = Orientation.Vertical,
                Spacing = ViewDefaults.Spacing,
                SelectedEnumValue = UnlinkedObjectOptions.Convert
            };
            UnlinkedWirePolysrfRBL = new DescribedEnumRBL<UnlinkedObjectOptions>
            {
                Orientation = Orientation.Vertical,
                Spacing = ViewDefaults.Spacing,
                SelectedEnumValue = UnlinkedObjectOptions.Convert
            };
            ExternallyModifiedObjs = new List<RhinoObject>();
            UnlinkedWireCrvObjs = new List<RhinoObject>();
            UnlinkedWirePolysrfObjs = new List<RhinoObject>();
            // The three checks are independent, so every object is tested against all of them in
            // this single pass.
            foreach (RhinoObject? rhObj in doc.Objects)
            {
                WireDef.IsWireDefResult r;
                WireDef.IsWireDef(rhObj, out r);
                // Only objects recognised as a WireDef that then fail validation count as
                // externally modified; ordinary Rhino objects fall through.
                if (r.IsWireDef && !r.IsValidWireDef)
                {
                    ExternallyModifiedObjs.Add(rhObj);
                }
                WireCrv? wc = PlugInData.Load<WireCrv>(rhObj);
                if (null != wc)
                {
                    WireDef? wd = wc.MasterId.Load<WireDef>();
                    // A WireCrv is unlinked if its master cannot be loaded, or if the master's
                    // WireCrvId names a different object, e.g. after the master was relinked to
                    // another curve.
                    if (null == wd || wd.WireCrvId != wc.Id)
                    {
                        UnlinkedWireCrvObjs.Add(rhObj);
                    }
                }
                WirePolysrf? wp = PlugInData.Load<WirePolysrf>(rhObj);
                if (null != wp)
                {
                    WireDef? wd = wp.MasterId.Load<WireDef>();
                    // Same back-link test as for WireCrv, using the master's WirePolysrfId.
                    if (null == wd || wd.WirePolysrfId != wp.Id)
                    {
                        UnlinkedWirePolysrfObjs.Add(rhObj);
                    }
                }
            }
            // With nothing to report, the constructor returns before building the layout, so no
            // window appears and all three lists stay empty.
            if (ExternallyModifiedObjs.Count == 0 && UnlinkedWireCrvObjs.Count == 0 && UnlinkedWirePolysrfObjs.Count == 0)
            {
                return;
            }
            Padding = ViewDefaults.DialogPadding;
            Resizable = false;
            WindowStyle = WindowStyle.Default;
            Title = "Update Wires";
            DefaultButton = new Button { Text = "OK" };
            DefaultButton.Click += OnDefaultButton;
            AbortButton = new Button { Text = "Cancel" };
            AbortButton.Click += OnCancelButton;
            DynamicLayout optsLayout = new DynamicLayout { Spacing = ViewDefaults.SectionSpacing };
            // Each section is added only when its list has entries, so the dialog never asks about
            // a kind of problem that was not found.
            if (ExternallyModifiedObjs.Count > 0)
            {
                optsLayout.AddSeparateRow(new TableLayout
                {
                    Rows =
                    {
                        new Label { Text = "Externally modified WireDef objects were found:" },
                        ExternallyModifiedRBL
                    },
                    Spacing = ViewDefaults.Spacing
                });
            }
            if (UnlinkedWireCrvObjs.Count > 0)
            {
                optsLayout.AddSeparateRow(new TableLayout
                {
                    Rows =
                    {
                        new Label { Text = "Unlinked WireCrv objects were found:" },
                        UnlinkedWireCrvRBL
                    },
                    Spacing = ViewDefaults.Spacing
                });
            }
            if (UnlinkedWirePolysrfObjs.Count > 0)
            {
                optsLayout.AddSeparateRow(new TableLayout
                {
                    Rows =
                    {
                        new Label { Text = "Unlinked WirePolysrf objects were found:" },
                        UnlinkedWirePolysrfRBL
                    },
                    Spacing = ViewDefaults.Spacing
                });
            }
            optsLayout.AddSeparateRow(new TableLayout
            {
                Rows =
                {
                    new TableRow
                    {
                        // The leading null cell takes the spare width, pushing both scaled buttons
                        // to the right edge.
                        Cells = { null, new TableCell(DefaultButton, true), new TableCell(AbortButton, true) }
                    }
                },
                Spacing = ViewDefaults.Spacing
            });
            Content = optsLayout;
            ShowModal(RhinoEtoApp.MainWindow);
        }

        #region VIEW_CONTROLS

        enum ExternallyModifiedOptions
        {
            [System.ComponentModel.Description("Revert external changes")]
            RevertModifications,
            [System.ComponentModel.Description("Convert to normal Rhino objects.")]
            Convert,
            [System.ComponentModel.Description("Delete objects")]
            Delete,
            [System.ComponentModel.Description("Do nothing")]
            Skip
        }

        /// <summary>
        /// Unlike the modified-WireDef options, there is no revert choice here.
        /// </summary>
        enum UnlinkedObjectOptions
        {
            [System.ComponentModel.Description("Convert to normal Rhino objects.")]
            Convert,
            [System.ComponentModel.Description("Delete objects")]
            Delete,
            [System.ComponentModel.Description("Do nothing")]
            Skip
        }

        readonly DescribedEnumRBL<ExternallyModifiedOptions> ExternallyModifiedRBL;
        readonly DescribedEnumRBL<UnlinkedObjectOptions> UnlinkedWireCrvRBL;
        readonly DescribedEnumRBL<UnlinkedObjectOptions> UnlinkedWirePolysrfRBL;

        #endregion

        /// <summary>
        /// Filled by the constructor; internal so the caller can inspect what was found once the
        /// modal call returns.
        /// </summary>
        internal List<RhinoObject> ExternallyModifiedObjs;
        internal List<RhinoObject> UnlinkedWireCrvObjs;
        internal List<RhinoObject> UnlinkedWirePolysrfObjs;

        #region EVENTHANDLERS

        private void OnCancelButton(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Applies the three choices in a fixed order: modified WireDefs first, then WireCrv
        /// objects, then WirePolysrf objects. A Skip selection matches no branch, so those objects
        /// are left unchanged.
        /// </summary>
        private void OnDefaultButton(object sender, EventArgs e)
        {
            foreach (RhinoObject rhObj in ExternallyModifiedObjs)
            {
                if (ExternallyModifiedRBL.SelectedEnumValue == ExternallyModifiedOptions.RevertModifications)
                {
                    // Revert needs both the archived WireDef dictionary and a curve that is still
                    // a polyline; if either is absent the object is skipped silently.
                    if (!(PlugInData.LoadArchive<WireDef>(rhObj) is ArchivableDictionary wireDict)) continue;
                    if (!(rhObj is CurveObject crvObj) || !crvObj.CurveGeometry.TryGetPolyline(out Polyline inPolyline)) continue;
                    // Rebuilds the polyline by starting at the current first vertex and adding
                    // each stored bond vector in turn. Example: start (0,0,0) with vectors (1,0,0)
                    // and (0,2,0) gives vertices (0,0,0), (1,0,0), (1,2,0).
                    List<Vector3d> bondVectors = wireDict.GetVector3dList("BondVectors");
                    Polyline outPolyline = new Polyline(bondVectors.Count + 1);
                    Point3d pt = inPolyline[0];
                    outPolyline.Add(pt);
                    foreach (Vector3d v in bondVectors)
                    {
                        pt += v;
                        outPolyline.Add(pt);
                    }
                    // The replacement is done through TemporaryUnlock so the geometry swap is
                    // allowed even while the object is locked.
                    rhObj.TemporaryUnlock(() =>
                    {
                        return rhObj.Document.Objects.Replace(rhObj.Id, outPolyline);
                    });
                    // The WireDef is looked up by Id after the replace, so it reads the document's
                    // current object for that Id rather than the rhObj reference.
                    PlugInData.Load<WireDef>(rhObj.Id)?.UpdateWire();
                }
                else if (ExternallyModifiedRBL.SelectedEnumValue == ExternallyModifiedOptions.Convert)
                {
                    // WireDef data is loaded before it is deleted, because its links to the curve
                    // and polysurface pieces are needed afterwards.
                    WireDef? wd = PlugInData.Load<WireDef>(rhObj);
                    PlugInData.DeleteData<WireDef>(rhObj);
                    Helpers.MoveToUnlinkedLayer(rhObj);
                    if (null != wd)
                    {
                        // Converting a master also strips the data from its linked pieces and
                        // moves them to the unlinked layer, so no piece is left pointing at a
                        // master that no longer exists.
                        if (wd.WireCrvId != null)
                        {
                            wd.WireCrvId.DeleteData<WireCrv>();
                            wd.WireCrvId.MoveToUnlinkedLayer();
                        }
                        if (wd.WirePolysrfId != null)
                        {
                            wd.WirePolysrfId.DeleteData<WirePolysrf>();
                            wd.WirePolysrfId.MoveToUnlinkedLayer();
                        }
                    }
                }
                else if (ExternallyModifiedRBL.SelectedEnumValue == ExternallyModifiedOptions.Delete)
                {
                    // Loaded before the delete so the linked pieces can still be found and removed
                    // with the master.
                    WireDef? wd = PlugInData.Load<WireDef>(rhObj);
                    // The two true flags make RhinoCommon delete quietly and ignore locked or
                    // hidden modes.
                    rhObj.Document.Objects.Delete(rhObj, true, true);
                    if (null != wd)
                    {
                        if (wd.WireCrvId != null)
                        {
                            rhObj.Document.Objects.Delete(wd.WireCrvId, true, true);
                        }
                        if (wd.WirePolysrfId != null)
                        {
                            rhObj.Document.Objects.Delete(wd.WirePolysrfId, true, true);
                        }
                    }
                }
            }
            foreach (RhinoObject rhObj in UnlinkedWireCrvObjs)
            {
                if (UnlinkedWireCrvRBL.SelectedEnumValue == UnlinkedObjectOptions.Convert)
                {
                    // Removing the WireCrv data turns the curve into a plain Rhino object; the
                    // layer move sets it apart from linked wires.
                    PlugInData.DeleteData<WireCrv>(rhObj);
                    Helpers.MoveToUnlinkedLayer(rhObj);
                }
                else if (UnlinkedWireCrvRBL.SelectedEnumValue == UnlinkedObjectOptions.Delete)
                {
                    rhObj.Document.Objects.Delete(rhObj, true, true);
                }
            }
            // Handled exactly like unlinked WireCrv objects, but with the WirePolysrf data and
            // radio group.
            foreach (RhinoObject rhObj in UnlinkedWirePolysrfObjs)
            {
                if (UnlinkedWirePolysrfRBL.SelectedEnumValue == UnlinkedObjectOptions.Convert)
                {
                    PlugInData.DeleteData<WirePolysrf>(rhObj);
                    Helpers.MoveToUnlinkedLayer(rhObj);
                }
                else if (UnlinkedWirePolysrfRBL.SelectedEnumValue == UnlinkedObjectOptions.Delete)
                {
                    rhObj.Document.Objects.Delete(rhObj, true, true);
                }
            }
            // Closing only after all three loops means the dialog stays open while the document
            // edits run.
            Close();
        }

        #endregion
    }

    /// <summary>
    /// Shared layout sizes: Spacing separates controls within a section, while the larger
    /// SectionSpacing separates the sections themselves.
    /// </summary>
    static class ViewDefaults
    {
        internal static readonly Size Spacing = new Size(8, 8);
        internal static readonly Padding DialogPadding = new Padding(10);
        internal static readonly Size SectionSpacing = new Size(30, 30);
    }
}
