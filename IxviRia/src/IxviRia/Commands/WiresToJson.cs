/*
 * Hidden command that gathers the wire definitions on visible objects and layers, grouped by
 * layer, into a JSON tree and puts it on the clipboard. RunCommand turns down scripted mode and
 * failed license checks, runs MainAction, then saves the plug-in data for the document. MainAction
 * walks all document objects and keeps those whose layer has a stored WireLayout and which load as
 * a WireDef. For each such layer it writes the layout parameters once, then adds one entry per
 * wire. The root also holds a version and, when a stored entry matches, an up-direction key.
 */
using System.Linq;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

using BrataLix.LanmeBex;
using BrataLix;

using Clipboard = Eto.Forms.Clipboard;

namespace IxviRia.Commands {
  [CommandStyle(Style.Hidden)]
  public class WiresToJson : Command {
    public override string EnglishName => "WiresToJson";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
      if (mode == RunMode.Scripted) {
        RhinoApp.WriteLine($"Scriptable version of {EnglishName} command not implemented.");
        return Result.Failure;
      }

      if (!License.CheckLicense(mode == RunMode.Scripted))
        return Result.Failure;

      Result rc = MainAction(doc);

      // Has to be written explicitly, because path of CSV file is dealt with not from DocData but from File menu action. 
      PlugInData.Save(doc);

      return rc;
    }

    private Result MainAction(RhinoDoc doc) {
      var layoutDict = new DalleMexJsonDict();
      foreach (var rObj in doc.Objects.GetAllObjects()) {
        if (rObj.IsHidden)
          continue;

        var layer = rObj.Layer();
        if (layer == null || !layer.IsVisible)
          continue;

        // Layers without a stored WireLayout are skipped, so only objects on layout layers can be
        // exported.
        var layout = PlugInData.Load<WireLayout>(layer.Id, doc);
        if (layout == null)
          continue;

        // Both the WireDef check and a successful load must pass. The layer entry, keyed by the
        // layer's full path, is made only here, so a layout layer with no loadable wire gets no
        // entry.
        if (WireDef.IsWireDef(rObj, out var _) && PlugInData.Load<WireDef>(rObj) is WireDef wireDef) {
          // Probably first time encountering this <Layer>
          if (!layoutDict.ContainsKey(layer.FullPath)) {
            // Fill in LayoutParameters only initially when encountering the layer for the first time
            var layerDict = new DalleMexJsonDict();
            layerDict.Add("WireDefs", new DalleMexJsonList()); // <WireDef> terms

            var layoutParamsDict = new DalleMexJsonDict();
            layoutParamsDict["BondType"] = layout.LayoutPars.BondType.ToString();
            layoutParamsDict["Dia"] = layout.LayoutPars.Dia;
            layoutParamsDict["Penetration"] = layout.LayoutPars.Penetration;
            layoutParamsDict["CrossSection"] = layout.LayoutPars.CrossSection.ToString();
            layoutParamsDict["NumSides"] = layout.LayoutPars.NumSides;
            layoutParamsDict["DiaDef"] = layout.LayoutPars.DiaDef.ToString();
            layoutParamsDict["Width"] = layout.LayoutPars.Width;
            layerDict.Add("LayoutParameters", layoutParamsDict);

            layoutDict.Add(layer.FullPath, layerDict);
          }

          // The curve must be a polyline with exactly one vertex per foot; otherwise the wire is
          // left out, though its layer entry has already been made.
          if (rObj is CurveObject {CurveGeometry: Curve curve} && curve.TryGetPolyline(out Polyline polyline)
              && polyline.Count == wireDef.Feet.Count) {
            var feetList = new DalleMexJsonList();
            // Each vertex becomes a foot: its X, Y and Z form BondPoint, paired with the foot data
            // at the same index.
            for (int i = 0; i < polyline.Count; i++) {
              var feetDict = new DalleMexJsonDict {
                { "BondPoint", new DalleMexJsonList { polyline[i][0], polyline[i][1], polyline[i][2] }},
                { "RotRef", wireDef.Feet[i].RotRef.ToString() },
                { "Rot", wireDef.Feet[i].Rot },
                { "SPPars", wireDef.Feet[i].SPParsStr }
              };
              feetList.Add(feetDict);
            }

            var loopsList = new DalleMexJsonList();
            // Loops lie between consecutive feet, so a wire with 3 feet yields 2 loops (i = 0, 1),
            // and Loops must hold at least that many entries.
            for (int i = 0; i < polyline.Count - 1; i++) {
              var loopDict = new DalleMexJsonDict {
                { "Height", wireDef.Loops[i].Height },
                { "SPPars", wireDef.Loops[i].SPParsStr },
                { "HeightRef", wireDef.Loops[i].HeightRef.ToString() },
                { "ShiftA", wireDef.Loops[i].ShiftA },
                { "ShiftB", wireDef.Loops[i].ShiftB }
              };
              loopsList.Add(loopDict);
            }

            var wireDefDict = new DalleMexJsonDict {
              { "Feet", feetList },
              { "Loops", loopsList }
            };
            (layoutDict[layer.FullPath]["WireDefs"] as DalleMexJsonList).Add(wireDefDict);
          }
        }
      }

      var finalDict = new DalleMexJsonDict();
      finalDict["Version"] = PlugInData.CurrentVersion;
      finalDict["Layouts"] = layoutDict;

      // Last UpDirection saved in UpDirDataStore
      foreach (var kvp in Views.IxviRiaOptionsDialogPageControl.UpDirDataStore) {
        // The first stored entry whose value equals the document's current up direction gives the
        // key; if none matches, UpDirection is left out of the JSON.
        if (kvp.Value == DocumentData.DocData.Up) {
          finalDict["UpDirection"] = kvp.Key;
          break;
        }
      }

      // The whole tree is serialized at once and replaces the clipboard text.
      Clipboard.Instance.Text = finalDict.ToJson(4);
      RhinoApp.WriteLine("Wire layouts have been written as Json to clipboard.");

      return Result.Success;
    }
  }
}
