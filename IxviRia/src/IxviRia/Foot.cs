/*
 * Stores a foot's settings: a text list of parameters that must be strictly increasing numbers, a
 * rotation value and its RotRef reference. The text is the stored form. SPPars parses it on every
 * read and joins an array back into text on write, and SPParsParse doubles as the validator that
 * explains why text was rejected. Property setters go through SetAndNotify, while the archive
 * methods read and write the backing fields directly.
 */
using LanmeBex;
using BrataLix;
using Rhino.Collections;
using System.Collections.Generic;

namespace IxviRia
{
    class Foot : NotifyPropertyChanged, IArchivable
    {
        private string? spParsStr;
        /// <summary>
        /// Splits on single spaces and skips empty pieces, so repeated spaces are allowed; "0.2
        /// 0.5 1" gives [0.2, 0.5, 1], while "1 1", "2 1", "a" and an empty or null input each fail
        /// with a message.
        /// </summary>
        internal static bool SPParsParse(string input, out double[]? spPars, out string errorMessage)
        {
            string[] numStrs = (input ?? "").Split(' ');
            List<double> spParsL = new List<double>();
            for (int i = 0; i < numStrs.Length ; i++)
            {
                if (numStrs[i] == "")
                    continue;
                if (double.TryParse(numStrs[i], out double value))
                {
                    if (spParsL.Count == 0 || value > spParsL[spParsL.Count - 1])
                        spParsL.Add(value);
                    else
                    {
                        errorMessage = "Sequence of values must be strictly increasing.";
                        spPars = null;
                        return false;
                    }
                }
                else
                {
                    errorMessage = "Expecting space separated list of numeric values.";
                    spPars = null;
                    return false;
                }
            }
            if (spParsL.Count == 0)
            {
                errorMessage = "Expecting space separated list of numeric values.";
                spPars = null;
                return false;
            }
            errorMessage = "";
            spPars = spParsL.ToArray();
            return true;
        }
        internal double[]? SPPars
        {
            get
            {
                // Text that is empty or fails validation reads back as null rather than throwing.
                if (SPParsParse(SPParsStr, out double[]? retVal, out string error))
                    return retVal;
                return null;
            }
            set
            {
                // Writing [0.2, 0.5] stores "0.2 0.5"; the getter validates the text on the next
                // read.
                SPParsStr = string.Join(" ", value);
            }
        }
        internal string? SPParsStr
        {
            get => spParsStr;
            set => SetAndNotify(ref spParsStr, value);

        }
        private double rot;
        internal double Rot
        {
            get => rot;
            set => SetAndNotify(ref rot, value);
        }
        private RotRef rotRef;
        internal RotRef RotRef
        {
            get => rotRef;
            set => SetAndNotify(ref rotRef, value);
        }

        #region IArchivable
        public ArchivableDictionary ToArchive()
        {
            ArchivableDictionary d = new ArchivableDictionary() { Version = PlugInData.CurrentVersion };
            d.Set("SPPars", spParsStr);
            d.SetEnumValue<RotRef>("RotRef", rotRef);
            d.Set("Rot", rot);
            return d;
        }
        public void FromArchive(ArchivableDictionary archive)
        {
            // Raw text is restored even if it does not parse, and the fields are set without going
            // through SetAndNotify.
            spParsStr = archive.GetString("SPPars");
            rotRef = archive.GetEnumValue<RotRef>("RotRef");
            rot = archive.GetDouble("Rot");
        }
        #endregion IArchivable
    }
}
