// Stand-in for Revit's API (RevitAPI.dll): Revit is a CAD host and is not rebuilt here. It holds
// only what the LanmeRex add-in calls, doing plain in-memory work (see README).
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ForgeTypeId
    {
        internal ForgeTypeId(string typeId)
        {
            TypeId = typeId;
        }

        public string TypeId { get; }

        public override bool Equals(object obj) => obj is ForgeTypeId other && other.TypeId == TypeId;

        public override int GetHashCode() => TypeId.GetHashCode();
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Feet { get; } = new ForgeTypeId("feet");
        public static ForgeTypeId FeetFractionalInches { get; } = new ForgeTypeId("feetFractionalInches");
        public static ForgeTypeId Inches { get; } = new ForgeTypeId("inches");
        public static ForgeTypeId FractionalInches { get; } = new ForgeTypeId("fractionalInches");
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("meters");
        public static ForgeTypeId Centimeters { get; } = new ForgeTypeId("centimeters");
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("millimeters");
        public static ForgeTypeId MetersCentimeters { get; } = new ForgeTypeId("metersCentimeters");
        public static ForgeTypeId SquareMeters { get; } = new ForgeTypeId("squareMeters");
    }

    /// <summary>
    /// Internal units are feet, and square feet for areas.
    /// </summary>
    public static class UnitUtils
    {
        private static readonly Dictionary<ForgeTypeId, double> perFoot = new Dictionary<ForgeTypeId, double>
        {
            { UnitTypeId.Feet, 1 },
            { UnitTypeId.FeetFractionalInches, 1 },
            { UnitTypeId.Inches, 12 },
            { UnitTypeId.FractionalInches, 12 },
            { UnitTypeId.Meters, 0.3048 },
            { UnitTypeId.Centimeters, 30.48 },
            { UnitTypeId.Millimeters, 304.8 },
            { UnitTypeId.MetersCentimeters, 0.3048 },
            { UnitTypeId.SquareMeters, 0.3048 * 0.3048 }
        };

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId)
        {
            // Only the units listed in the table convert; any other ForgeTypeId throws
            // KeyNotFoundException, whereas Revit converts every unit it defines.
            return value * perFoot[unitTypeId];
        }
    }
}
