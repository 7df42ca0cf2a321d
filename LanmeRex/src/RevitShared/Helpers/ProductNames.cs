namespace RevitShared.Helpers
{
    /// <summary>
    /// Insulation board products of the U-value catalogue.
    /// </summary>
    public enum ProductNames
    {
        Robust_TP,
        Robust_Lamel
    }
}
