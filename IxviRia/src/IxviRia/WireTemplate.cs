/*
 * Groups the parameter sets for one wire: wedge and ball source feet, stitch foot, destination
 * foot and loop. Two static factories return preset value sets. The archive methods write and read
 * the same five keys, and the archive is stamped with PlugInData.CurrentVersion.
 */
using LanmeBex;

using System;


using BrataLix;
using Rhino.Collections;

using static BrataLix.ArchivableExtensions;


namespace IxviRia
{
    class WireTemplate : IArchivable
    {
        /// <summary>
        /// Each call builds new objects and arrays, so changing one template never affects another.
        /// </summary>
        internal static WireTemplate FactoryDefaults()
        {
            return new WireTemplate()
            {
                SourceFootBall = new Foot() { SPPars = new double[] { 0, 5, 7 }, RotRef = RotRef.Forward, Rot = 0 },
                SourceFootWedge = new Foot() { SPPars = new double[] { -12, 0, 6, 18 }, RotRef = RotRef.Forward, Rot = 0 },
                StitchFoot = new Foot() { SPPars = new double[] { -14, -4, 0, 4, 14 }, RotRef = RotRef.Bisector, Rot = 0 },
                DestFoot = new Foot() { SPPars = new double[] { -18, -10, 0, 13 }, RotRef = RotRef.Backward, Rot = 0 },
                Loop = new Loop() { Height = 3, HeightRef = HeightRef.Source, SPPars = new double[] { -6, -2, 1 }, ShiftA = 40, ShiftB = 40 },
            };
        }
        /// <summary>
        /// Same presets as FactoryDefaults except for support-point values: wedge {-13,0,13,20}
        /// against {-12,0,6,18}, stitch {-17,-10,0,10,17} against {-14,-4,0,4,14}, destination
        /// {-20,-13,0,13} against {-18,-10,0,13}, and the last loop value 2 against 1.
        /// </summary>
        internal static WireTemplate IxviRia_1_0()
        {
            return new WireTemplate()
            {
                SourceFootBall = new Foot() { SPPars = new double[] { 0, 5, 7 }, RotRef = RotRef.Forward, Rot = 0 },
                SourceFootWedge = new Foot() { SPPars = new double[] { -13, 0, 13, 20 }, RotRef = RotRef.Forward, Rot = 0 },
                StitchFoot = new Foot() { SPPars = new double[] { -17, -10, 0, 10, 17 }, RotRef = RotRef.Bisector, Rot = 0 },
                DestFoot = new Foot() { SPPars = new double[] { -20, -13, 0, 13 }, RotRef = RotRef.Backward, Rot = 0 },
                Loop = new Loop() { Height = 3, HeightRef = HeightRef.Source, SPPars = new double[] { -6, -2, 2 }, ShiftA = 40, ShiftB = 40 },
            };
        }

        internal Foot SourceFootWedge { get; set; }
        internal Foot SourceFootBall { get; set; }
        internal Foot StitchFoot { get; set; }
        internal Foot DestFoot { get; set; }
        internal Loop Loop { get; set; }

        #region Archivable
        /// <summary>
        /// The version stamp goes into the archive, although FromArchive in this class does not
        /// read it.
        /// </summary>
        public ArchivableDictionary ToArchive()
        {
            ArchivableDictionary archive = new ArchivableDictionary
            {
                Version = PlugInData.CurrentVersion
            };
            archive.Set("SourceFootWedge", SourceFootWedge);
            archive.Set("SourceFootBall", SourceFootBall);
            archive.Set("StitchFoot", StitchFoot);
            archive.Set("DestFoot", DestFoot);
            archive.Set("Loop", Loop);
            return archive;
        }

        /// <summary>
        /// The keys must match those written by ToArchive exactly; because the archive is keyed,
        /// the order of reads does not matter.
        /// </summary>
        public void FromArchive(ArchivableDictionary archive)
        {
            SourceFootWedge = archive.GetArchivable<Foot>("SourceFootWedge");
            SourceFootBall = archive.GetArchivable<Foot>("SourceFootBall");
            StitchFoot = archive.GetArchivable<Foot>("StitchFoot");
            DestFoot = archive.GetArchivable<Foot>("DestFoot");
            Loop = archive.GetArchivable<Loop>("Loop");
        }
        #endregion
    }
}
