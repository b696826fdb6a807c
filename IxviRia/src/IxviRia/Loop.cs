/*
 * Holds the settings of one loop with change notification: a height and its reference, two shifts,
 * and a parameter list kept as text. It converts these to and from an ArchivableDictionary for
 * storage in the document. The parameter list is kept as the text the user typed and is parsed
 * only when read.
 */
using System;
using Rhino.Geometry;
using System.Linq;
using LanmeBex;
using Rhino.Collections;
using BrataLix;

namespace IxviRia
{
    class Loop : NotifyPropertyChanged, IArchivable
    {
        private double height;
        private string spParsStr;
        private HeightRef heightRef;
        private double shiftA;
        private double shiftB;

        /// <summary>
        /// Parser shared with Foot. Because it is a static, replacing it affects every Loop.
        /// </summary>
        internal static ParseAndValidate<double[]> SPParsParse = Foot.SPParsParse;
        internal double Height { get => height; set => SetAndNotify(ref height, value); }
        internal double[] SPPars
        {
            get
            {
                // Parses on every read and discards the error output, so the caller gets whatever
                // array the parser yields for invalid text.
                SPParsParse(SPParsStr, out double[] s, out _);
                return s;
            }
            // Example: {1.5, 2} becomes "1.5 2", formatted with the current culture, and raises
            // change notification through SPParsStr.
            set => SPParsStr = string.Join(" ", value);
        }
        internal string SPParsStr { get => spParsStr; set => SetAndNotify(ref spParsStr, value); }
        internal HeightRef HeightRef { get => heightRef; set => SetAndNotify(ref heightRef, value); }
        internal double ShiftA { get => shiftA; set => SetAndNotify(ref shiftA, value); }
        internal double ShiftB { get => shiftB; set => SetAndNotify(ref shiftB, value); }

        public ArchivableDictionary ToArchive()
        {
            var archive = new ArchivableDictionary() { Version = PlugInData.CurrentVersion };
            archive.Set(nameof(Height), height);
            // The raw text is archived under the SPPars key, so reloading keeps the user's text
            // exactly.
            archive.Set(nameof(SPPars), spParsStr);
            archive.SetEnumValue(nameof(HeightRef), heightRef);
            archive.Set(nameof(ShiftA), shiftA);
            archive.Set(nameof(ShiftB), shiftB);
            return archive;
        }

        public void FromArchive(ArchivableDictionary archive)
        {
            // Fields are set directly, so loading raises no property-change notifications.
            height = archive.GetDouble(nameof(Height));
            spParsStr = archive.GetString(nameof(SPPars));
            heightRef = archive.GetEnumValue<HeightRef>(nameof(HeightRef));
            shiftA = archive.GetDouble(nameof(ShiftA));
            shiftB = archive.GetDouble(nameof(ShiftB));
        }
    }
}
