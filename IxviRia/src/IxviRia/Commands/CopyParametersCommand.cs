/*
 * Copies chosen foot and loop parameters from one picked WireDef to one or more other WireDefs.
 * RunCommand refuses scripted mode and checks the license. It then clears the object-change
 * listener flag around MainAction and saves plugin data whatever the result. MainAction picks the
 * source, then the destinations, and loads their WireDefs. It shows the copy dialog and reads its
 * static check boxes to decide which values are copied, matching feet by role (source, stitch,
 * destination) and loops by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization; // For languages
using System.IO; // For files and directories
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects; // For ObjRef class and Object Type enum
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom; // For GetObject
using Eto.Forms;
using BrataLix;

namespace IxviRia.Commands
{
	public class CopyParametersCommand : Command
	{
		public override string EnglishName
		{
			get { return "CopyParameters"; }
		}

		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
			if (mode == RunMode.Scripted)
			{
				RhinoApp.WriteLine("Scriptable version of " + EnglishName + " command not implemented.");
				return Result.Failure;
			}

			// Scripted runs have already returned above, so this always passes false.
			if (!License.CheckLicense(mode == RunMode.Scripted))
			{
				return Result.Failure;
			}

			// The flag is set back as soon as MainAction returns, whatever result it gives.
			EventHandling.ListenRhinoObjectChanges = false;
			Result res = MainAction(doc);
			EventHandling.ListenRhinoObjectChanges = true;

			// Saving happens on every path past the license check, including cancel.
			PlugInData.Save(doc);

			return res;
		}

		private Result MainAction(RhinoDoc doc)
		{
			// Get the sourceWireDef object.
			Result res = RhinoGet.GetOneObject("Select WireDef object to copy parameters from.",
			    true, new GetObjectGeometryFilter(WireDef.WireDefFilter), out ObjRef sourceObjRef);
			if (res != Result.Success) return res;

			// Get destWireDef objects.
			GetWireDef gm = new GetWireDef()
			{
				DeselectAllBeforePostSelect = false
			};
			gm.SetCommandPrompt("Select WireDef objects to copy parameters to.");
			// Pre-selected objects are not accepted, so destinations must be picked at this
			// prompt.
			gm.EnablePreSelect(false, false);
			// Asks for at least one object and sets no upper limit (0).
			gm.GetMultiple(1, 0);
			ObjRef[] destObjRefs = gm.Objects();
			if (destObjRefs == null || destObjRefs.Length == 0)
				return Result.Cancel;

			// Select all wires before showing dialog. The targeted wires stay selected.
			doc.Objects.UnselectAll();
			doc.Objects.Select(sourceObjRef);
			doc.Objects.Select(destObjRefs);

			WireDef sourceWireDef = PlugInData.Load<WireDef>(sourceObjRef);
			List<WireDef> destWireDefs = new List<WireDef>();
			foreach (ObjRef destObjRef in destObjRefs)
			{
				// A destination that is the source itself is skipped; if it was the only pick, the
				// list stays empty and the command cancels.
				if (destObjRef.ObjectId != sourceObjRef.ObjectId)
					destWireDefs.Add(PlugInData.Load<WireDef>(destObjRef));
			}
			if (destWireDefs.Count == 0) return Result.Cancel;

			// Get dialog results.
			Views.CopyWireParsDialog dg = new Views.CopyWireParsDialog()
			{
				Title = "Copy Parameters",
				FootSectionHeading = "Foot parameters to copy:",
				LoopSectionHeading = "Loop parameters to copy:",
			};

			// Uncheck and disable stitch property checkbox if there is no stitch.
			// Remember current check box property.
			bool? isStitchChecked = Views.CopyWireParsDialog.StitchCheckBox.Checked;
			// Feet run source, stitches, destination, so fewer than three feet means the source
			// wire has no stitch.
			if (sourceWireDef.Feet.Count < 3)
			{
				Views.CopyWireParsDialog.StitchCheckBox.Checked = false;
				Views.CopyWireParsDialog.StitchCheckBox.Enabled = false;
			}
			DialogResult dgRes = dg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
			// Restore check box property.
			Views.CopyWireParsDialog.StitchCheckBox.Checked = isStitchChecked;
			Views.CopyWireParsDialog.StitchCheckBox.Enabled = true;
			if (dgRes != DialogResult.Ok) return Result.Cancel;

			// Loop through each dest wire.
			foreach (WireDef destWireDef in destWireDefs)
			{
				// Feet
				for (int n = 0; n < destWireDef.Feet.Count; n++)
				{
					Foot sourceFoot;
					if (n == 0) // Source
					{
						// Checked is a nullable bool; comparing with true treats null as
						// unchecked.
						if (!(Views.CopyWireParsDialog.SourceCheckBox.Checked == true))
							continue;

						// The destination's bond type decides which of the source wire's two
						// source-foot variants is copied.
						if (destWireDef.LayoutPars.BondType == BondType.BallBond)
							sourceFoot = sourceWireDef.SourceFootBall;
						else
							sourceFoot = sourceWireDef.SourceFootWedge;
					}
					else if (n == destWireDef.Feet.Count - 1) // Dest
					{
						if (!(Views.CopyWireParsDialog.DestCheckBox.Checked == true))
							continue;

						sourceFoot = sourceWireDef.DestFoot;
					}
					else // Stitch
					{
						if (!(Views.CopyWireParsDialog.StitchCheckBox.Checked == true)
							|| sourceWireDef.Feet.Count < 3)
							continue;

						// A source stitch at index n exists only when a foot follows it; otherwise
						// the first stitch is reused. Example: source with 3 feet, destination
						// with 5: n = 1, 2 and 3 all take Feet[1]; source and destination with 4
						// feet: n = 2 takes Feet[2].
						if (sourceWireDef.Feet.Count < n + 2)
							sourceFoot = sourceWireDef.Feet[1];
						else
							sourceFoot = sourceWireDef.Feet[n];
					}

					if (Views.CopyWireParsDialog.RotCheckBox.Checked == true)
						destWireDef.Feet[n].Rot = sourceFoot.Rot;
					if (Views.CopyWireParsDialog.RotRefCheckBox.Checked == true)
						destWireDef.Feet[n].RotRef = sourceFoot.RotRef;
					if (Views.CopyWireParsDialog.FootSPParsCheckBox.Checked == true)
						destWireDef.Feet[n].SPParsStr = sourceFoot.SPParsStr;
				}

				// Loops
				for (int m = 0; m < destWireDef.Loops.Count; m++)
				{
					Loop sourceLoop;
					// If the sourceWireDef has fewer loops than the destWireDef,
					// copy loop values from the last sourceWireDef loop.
					if (sourceWireDef.Loops.Count >= m + 1)
						sourceLoop = sourceWireDef.Loops[m];
					else
						sourceLoop = sourceWireDef.Loops[sourceWireDef.Loops.Count - 1];

					if (Views.CopyWireParsDialog.HeightCheckBox.Checked == true)
						destWireDef.Loops[m].Height = sourceLoop.Height;
					if (Views.CopyWireParsDialog.HeightRefCheckBox.Checked == true)
						destWireDef.Loops[m].HeightRef = sourceLoop.HeightRef;
					if (Views.CopyWireParsDialog.LoopSPParsCheckBox.Checked == true)
						destWireDef.Loops[m].SPParsStr = sourceLoop.SPParsStr;
					if (Views.CopyWireParsDialog.ShiftACheckBox.Checked == true)
						destWireDef.Loops[m].ShiftA = sourceLoop.ShiftA;
					if (Views.CopyWireParsDialog.ShiftBCheckBox.Checked == true)
						destWireDef.Loops[m].ShiftB = sourceLoop.ShiftB;
				}

				// The wire is rebuilt only when IsChanged reports a change.
				if (destWireDef.IsChanged)
					destWireDef.UpdateWire();
			}

			doc.Views.Redraw();
			return Result.Success;
		}
	}
}
