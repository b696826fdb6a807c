/*
 * Checks a proposed name against a caller-filled set of taken names, rejecting empty input or an
 * exact match and returning a message for the failure.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataLix
{
    public class NewNameValidator
    {


        public HashSet<string> ExistingNames
        {
            get; set;
        } = new HashSet<string>();
        
        public bool Validator(string inName, out string outName, out string errMessage)
        {
            // outName always echoes the input unchanged.
            outName = inName;
            // Only the exact empty string is rejected; whitespace passes, and with the default set
            // the duplicate test is case-sensitive.
            if(inName == "")
            {
                errMessage = "Name cannot be empty string.";
                return false;
            }
            
            if (ExistingNames.Contains(inName))
            {
                errMessage = "Name already exists.";
                return false;
            }

            errMessage = null;
            return true;
        }
    }
}
