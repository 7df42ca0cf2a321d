namespace RevitShared.Helpers
{
    /// <summary>
    /// Display units that Units converts Revit's internal feet to.
    /// </summary>
    public enum QuaterexUnits
    {
        DecimalFeet,
        FractionalFeetInches,
        DecimalInches,
        FractionalInches,
        Meters,
        Centimeters,
        Millimeters,
        MetersCentimeters,
        SquareMeters
    }
}
