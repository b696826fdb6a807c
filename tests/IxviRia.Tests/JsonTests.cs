/*
 * Checks the plug-in's JSON output. The WiresToJson command writes every visible wire layout to
 * the clipboard, and the DalleMexJson node types print in compact, single-line and indented forms.
 * Each test runs against the TestHost document, reads printed messages from Output and parses
 * results with System.Text.Json.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using BrataLix;
using BrataLix.LanmeBex;
using Eto.Forms;
using Rhino.Commands;
using RhinoHost;

namespace IxviRia.Tests
{
  public class JsonTests : TestHost
  {
    [Fact]
    public void WiresToJson_writes_the_visible_wires_of_each_layout_to_the_clipboard()
    {
      // The first two wires belong to the default layout and are exported; the third is hidden
      // below, so it must be left out.
      var two = DrawWire("BondWire", "0,0,0", "10,0,0");
      var three = DrawWire("StitchWire", "0,5,0", "5,5,0", "10,5,0");
      var hidden = DrawWire("BondWire", "0,9,0", "10,9,0");
      var layout = WireLayout.AssociatedLayout(Doc);
      // Non-default values, so the exported LayoutParameters show what was set here rather than
      // defaults.
      layout.LayoutPars.CrossSection = CrossSection.Rectangular;
      layout.LayoutPars.Width = 1.2;
      PlugInData.Save(Doc);
      Doc.Objects.Hide(hidden.Id.Object(), true);
      var otherLayer = Doc.Layers[Doc.Layers.Add(new Rhino.DocObjects.Layer { Name = "Other" })];
      Doc.Layers.CurrentLayerIndex = otherLayer.Index;
      DrawWire("BondWire", "0,20,0", "10,20,0");
      PlugInData.Save(Doc);
      // Hiding the WireDef sublayer under Other drops that whole layout, so only Default::WireDef
      // is expected in Layouts.
      Doc.Layers.Single(l => l.Name == "WireDef" && l.ParentLayerId == otherLayer.Id).IsVisible = false;

      Assert.Equal(Result.Success, Run("WiresToJson"));
      Assert.Contains("Wire layouts have been written as Json to clipboard.", Output.ToString());
      string json = Clipboard.Instance.Text;
      // The raw text is checked for the four-space indent before Layouts, since parsing alone
      // would not show the indentation.
      Assert.Contains("\n    \"Layouts\": {", json);
      var root = JsonDocument.Parse(json).RootElement;
      Assert.Equal(20201121, root.GetProperty("Version").GetInt32());
      Assert.Equal("+Z", root.GetProperty("UpDirection").GetString());
      var layouts = root.GetProperty("Layouts");
      Assert.Equal(new[] { "Default::WireDef" }, layouts.EnumerateObject().Select(p => p.Name));
      var pars = layouts.GetProperty("Default::WireDef").GetProperty("LayoutParameters");
      Assert.Equal(("WedgeBond", "Rectangular", "EqualArea"), (pars.GetProperty("BondType").GetString(), pars.GetProperty("CrossSection").GetString(), pars.GetProperty("DiaDef").GetString()));
      // Dia, Penetration and NumSides keep their defaults; only Width was changed above.
      Assert.Equal((0.375, 0.25, 6, 1.2), (pars.GetProperty("Dia").GetDouble(), pars.GetProperty("Penetration").GetDouble(), pars.GetProperty("NumSides").GetInt32(), pars.GetProperty("Width").GetDouble()));
      var wires = layouts.GetProperty("Default::WireDef").GetProperty("WireDefs").EnumerateArray().ToList();
      // The two-point BondWire gives two feet and one loop, and the three-point StitchWire three
      // feet and two loops, so there is always one loop fewer than feet.
      Assert.Equal(new[] { 2, 3 }, wires.Select(w => w.GetProperty("Feet").GetArrayLength()));
      Assert.Equal(new[] { 1, 2 }, wires.Select(w => w.GetProperty("Loops").GetArrayLength()));
      // The middle foot of the StitchWire, at its second drawn point 5,5,0.
      var foot = wires[1].GetProperty("Feet")[1];
      Assert.Equal(new[] { 5.0, 5, 0 }, foot.GetProperty("BondPoint").EnumerateArray().Select(e => e.GetDouble()));
      Assert.Equal(("Bisector", 0.0, "-14 -4 0 4 14"), (foot.GetProperty("RotRef").GetString(), foot.GetProperty("Rot").GetDouble(), foot.GetProperty("SPPars").GetString()));
      var loop = wires[0].GetProperty("Loops")[0];
      // The first wire's loop keeps the default values: height 3, Source as height reference and
      // both shifts at 40.
      Assert.Equal((3.0, "-6 -2 1", "Source", 40.0, 40.0), (loop.GetProperty("Height").GetDouble(), loop.GetProperty("SPPars").GetString(),
        loop.GetProperty("HeightRef").GetString(), loop.GetProperty("ShiftA").GetDouble(), loop.GetProperty("ShiftB").GetDouble()));
    }

    [Fact]
    public void IxviRiaTest_prints_compact_single_line_and_indented_json()
    {
      var culture = CultureInfo.CurrentCulture;
      // German culture uses a comma as decimal separator, yet the expected output shows 3.14, so
      // number formatting must not follow the current culture.
      CultureInfo.CurrentCulture = new CultureInfo("de-DE");
      try { Host.Execute("IxviRiaTest"); }
      finally { CultureInfo.CurrentCulture = culture; }
      // Four outputs are expected: compact, single line with spaces, indented with an inline list,
      // and indented with a longer list broken one item per line.
      Assert.Equal(string.Join("\n",
        "{\"pi\":3.14,\"name\":\"Wolfgang Amadeus Mozart\",\"List\":[3.14,\"asdf\",null]}",
        "{\"pi\": 3.14, \"name\": \"Wolfgang Amadeus Mozart\", \"List\": [3.14, \"asdf\", null]}",
        "{", "    \"pi\": 3.14,", "    \"name\": \"Wolfgang Amadeus Mozart\",", "    \"List\": [3.14, \"asdf\", null]}",
        "{", "    \"pi\": 3.14,", "    \"name\": \"Wolfgang Amadeus Mozart\",", "    \"List\": [",
        "        3.14,", "        \"asdf\",", "        null,", "        3.14,", "        \"asdf\",", "        null,",
        "        3.14,", "        \"asdf\",", "        null]}",
        "IxviRiaTest: Success", ""), Output.ToString().Replace("\r", ""));
    }

    [Fact]
    public void Nulls_empty_nodes_the_inline_threshold_and_wrong_types()
    {
      // A null node and a node cast from a null string both serialize as null.
      var list = new DalleMexJsonList { null, (DalleMexJson)(string)null };
      var dict = new DalleMexJsonDict { { "a", null }, { "b", new DalleMexJsonList() }, { "c", new DalleMexJsonDict() } };
      dict["d"] = null;
      // -2 gives the compact form with no spaces after separators, as both expected strings show.
      Assert.Equal("[null,null]", list.ToJson(-2));
      Assert.Equal("{\"a\":null,\"b\":[],\"c\":{},\"d\":null}", dict.ToJson(-2));

      // With indent 2 the list is too long to stay inline, so each item goes on its own line; the
      // closing brackets stay on the last item's line.
      var nested = new DalleMexJsonDict { { "inner", new DalleMexJsonList { "a long string that", "does not fit one line" } } };
      Assert.Equal("{\n  \"inner\": [\n    \"a long string that\",\n    \"does not fit one line\"]}", nested.ToJson(2));
      var shortDict = new DalleMexJsonDict { { "k", 1.5 } };
      // A short dict stays on one line even with indent 4.
      Assert.Equal("{\"k\": 1.5}", shortDict.ToJson(4));
      // Quotes in the key and a backslash, newline and tab in the value must be escaped so a
      // standard parser reads them back unchanged.
      var quoted = new DalleMexJsonDict { { "say \"hi\"", "C:\\wires\n\t" } }.ToJson(-2);
      Assert.Equal("C:\\wires\n\t", JsonDocument.Parse(quoted).RootElement.GetProperty("say \"hi\"").GetString());

      // Converting or indexing a node of the wrong kind throws FormatException; this includes
      // converting a null entry to string.
      Assert.Throws<FormatException>(() => (double)(DalleMexJson)"text");
      Assert.Throws<FormatException>(() => ((DalleMexJson)1.0)["key"]);
      Assert.Throws<FormatException>(() => ((DalleMexJson)true)[0]);
      Assert.Throws<FormatException>(() => (string)dict["a"]);
    }
  }
}
