namespace LanmeRex
{
    /// <summary>
    /// The checks the validation dialog offers. Kept in this namespace so that it wins over
    /// System.Windows.Controls.Validation in the dialog's code.
    /// </summary>
    public enum Validation
    {
        Slope,
        Drainage,
        Uvalue
    }
}
