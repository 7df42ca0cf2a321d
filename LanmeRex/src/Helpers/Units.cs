/*
 * Converts lengths and areas between Revit internal units, which are feet and square feet, and
 * display units, using one fixed ratio per unit. ConvertFromAPI multiplies by the ratio from
 * ImperialDutRatio and ConvertToAPI divides by it, so the two undo each other: 2 ft becomes 609.6
 * mm, and 609.6 mm becomes 2 ft. ConvertFromInternalUnits uses Revit's UnitUtils instead.
 */
using Autodesk.Revit.DB;
using RevitShared.Helpers;
using System;

namespace LanmeRex.Helpers
{
    public static class Units
    {
        public static double ConvertFromAPI(ForgeTypeId to, double value)
        {
            return value * ImperialDutRatio(to);
        }

        public static double ConvertFromAPI(QuaterexUnits to, double value)
        {
            return value * ImperialDutRatio(to);
        }

        public static double ConvertToAPI(double value, ForgeTypeId from)
        {
            return value / ImperialDutRatio(from);
        }

        /// <summary>
        /// Gives the number of target units per foot; square meters use 0.3048 squared, which is
        /// 0.09290304 per square foot. Unlisted units return 1 and leave the value unchanged.
        /// </summary>
        private static double ImperialDutRatio(ForgeTypeId dut)
        {
            if (dut.Equals(UnitTypeId.Feet))
                return 1;
            if (dut.Equals(UnitTypeId.FeetFractionalInches))
                return 1;
            if (dut.Equals(UnitTypeId.Inches))
                return 12;
            if (dut.Equals(UnitTypeId.FractionalInches))
                return 12;
            if (dut.Equals(UnitTypeId.Meters))
                return 0.3048;
            if (dut.Equals(UnitTypeId.Centimeters))
                return 30.48;
            if (dut.Equals(UnitTypeId.Millimeters))
                return 304.8;
            // MetersCentimeters uses the plain meter ratio.
            if (dut.Equals(UnitTypeId.MetersCentimeters))
                return 0.3048;
            if (dut.Equals(UnitTypeId.SquareMeters))
                return 0.3048 * 0.3048;

            return 1;
        }

        /// <summary>
        /// Uses the same ratios as the ForgeTypeId overload, keyed by QuaterexUnits; any other
        /// value returns 1.
        /// </summary>
        private static double ImperialDutRatio(QuaterexUnits dut)
        {
            switch (dut)
            {
                case QuaterexUnits.DecimalFeet:
                    return 1;
                case QuaterexUnits.FractionalFeetInches:
                    return 1;
                case QuaterexUnits.DecimalInches:
                    return 12;
                case QuaterexUnits.FractionalInches:
                    return 12;
                case QuaterexUnits.Meters:
                    return 0.3048;
                case QuaterexUnits.Centimeters:
                    return 30.48;
                case QuaterexUnits.Millimeters:
                    return 304.8;
                case QuaterexUnits.MetersCentimeters:
                    return 0.3048;
                case QuaterexUnits.SquareMeters:
                    return 0.3048 * 0.3048;
            }

            return 1;
        }

        /// <summary>
        /// Only Millimeters and SquareMeters are converted; every other unit returns 0 rather than
        /// the input.
        /// </summary>
        public static double ConvertFromInternalUnits(double value, QuaterexUnits unitType)
        {
            switch (unitType)
            {
                case QuaterexUnits.Millimeters:
                    return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.Millimeters);
                case QuaterexUnits.SquareMeters:
                    return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.SquareMeters);
            }

            return 0;
        }
    }
}
