using System;
using System.Globalization; // For languages
using System.IO; // For files and directories
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects; // For ObjRef class and Object Type enum
using Rhino.Geometry;
using Rhino.Input; // For dealing with strings
using Rhino.Input.Custom; // For GetObject
using Eto.Drawing;
using Eto.Forms;
using BrataLix;
using static System.Net.Mime.MediaTypeNames;


namespace IxviRia.Commands
{
    /// <summary>
    /// An empty command that always succeeds; running it makes Rhino load the plug-in.
    /// </summary>
    public class LoadIxviRiaPlugIn : Command
    {
        public override string EnglishName
        {
            get { return "LoadIxviRiaPlugIn"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return Result.Success;
        }
    }
}
