/*
 * Holds the layout settings of a wire: bond type, diameter, penetration, cross-section, side
 * count, diameter definition and width, each set through SetAndNotify. Static parse-and-validate
 * delegates supply the input rules for diameter, side count and width. The class archives its
 * seven fields and compares by value, so two parameter sets can be tested for equality or used as
 * hash keys.
 */
using LanmeBex;
using System;
using BrataLix;
using Rhino.Collections;

namespace IxviRia
{

    class LayoutParameters : NotifyPropertyChanged, IArchivable, IEquatable<LayoutParameters>
    {
        BondType bondType = BondType.WedgeBond;
        internal BondType BondType
        {
            get => bondType;
            set => SetAndNotify(ref bondType, value);
        }
        double dia = 0.375;
        internal double Dia
        {
            get => dia;
            set => SetAndNotify(ref dia, value);
        }
        /// <summary>
        /// Accepts only diameters strictly above zero; TryParseWidth reuses this delegate.
        /// </summary>
        internal static ParseAndValidate<double> TryParseDia { get; } = new ParseAndValidateNumber<double>() { LargerThan = 0 }.TryParse;
        double penetration = 0.25;
        internal double Penetration
        {
            get => penetration;
            set => SetAndNotify(ref penetration, value);
        }
        CrossSection crossSection;
        internal CrossSection CrossSection
        {
            get => crossSection;
            set => SetAndNotify(ref crossSection, value);
        }
        /// <summary>
        /// Requires at least three sides.
        /// </summary>
        internal static ParseAndValidate<int> TryParseNumSides { get; } = new ParseAndValidateNumber<int>() { Min = 3 }.TryParse;
        int numSides = 6;
        internal int NumSides
        {
            get => numSides;
            set => SetAndNotify(ref numSides, value);
        }
        DiaDef diaDef;
        internal DiaDef DiaDef
        {
            get => diaDef;
            set => SetAndNotify(ref diaDef, value);
        }
        /// <summary>
        /// Static initialisers run in textual order, so TryParseDia is already set here; moving
        /// this field above it would leave TryParseWidth null.
        /// </summary>
        internal static ParseAndValidate<double> TryParseWidth = TryParseDia;
        double width = 1.0;
        internal double Width
        {
            get => width;
            set => SetAndNotify(ref width, value);
        }

        public ArchivableDictionary ToArchive()
        {
            ArchivableDictionary d = new ArchivableDictionary() { Version = PlugInData.CurrentVersion };
            d.SetEnumValue<BondType>("BondType", bondType);
            d.Set("Dia", dia);
            d.Set("Penetration", penetration);
            d.SetEnumValue<CrossSection>("CrossSection", crossSection);
            d.Set("NumSides", numSides);
            d.SetEnumValue<DiaDef>("DiaDef", diaDef);
            d.Set("Width", width);
            return d;
        }

        /// <summary>
        /// Assigns backing fields directly, bypassing the SetAndNotify setters during loading.
        /// </summary>
        public void FromArchive(ArchivableDictionary archive)
        {
            bondType = archive.GetEnumValue<BondType>("BondType");
            dia = archive.GetDouble("Dia");
            penetration = archive.GetDouble("Penetration");
            crossSection = archive.GetEnumValue<CrossSection>("CrossSection");
            numSides = archive.GetInteger("NumSides");
            diaDef = archive.GetEnumValue<DiaDef>("DiaDef");
            width = archive.GetDouble("Width");
        }

        #region IEquatbale
        public override bool Equals(object? obj) => Equals(obj as LayoutParameters);
        /// <summary>
        /// Compares all seven fields exactly, with doubles compared by ==, so values differing only
        /// in the last bit are unequal. The type check stops a subclass instance from equalling a
        /// base instance.
        /// </summary>
        public bool Equals(LayoutParameters? other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (GetType() != other.GetType()) return false;
            if (bondType != other.bondType) return false;
            if (dia != other.dia) return false;
            if (penetration != other.penetration) return false;
            if (crossSection != other.crossSection) return false;
            if (numSides != other.numSides) return false;
            if (diaDef != other.diaDef) return false;
            if (width != other.width) return false;
            return true;
        }
        /// <summary>
        /// Combines dia, penetration, crossSection, numSides, diaDef and width with XOR; Equals
        /// compares each of these, so equal instances get equal hashes.
        /// </summary>
        public override int GetHashCode() => dia.GetHashCode() ^ penetration.GetHashCode() ^ (int)crossSection ^ numSides ^ (int)diaDef ^ width.GetHashCode();
        /// <summary>
        /// Two nulls are equal; otherwise Equals decides, and it returns false for a null rhs.
        /// </summary>
        public static bool operator ==(LayoutParameters? lhs, LayoutParameters? rhs)
        {
            if (lhs is null)
            {
                if (rhs is null) return true;
                return false;
            }
            return lhs.Equals(rhs);
        }
        public static bool operator !=(LayoutParameters? lhs, LayoutParameters? rhs) => !(lhs == rhs);
        #endregion
    }
}
