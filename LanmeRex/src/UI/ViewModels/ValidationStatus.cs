namespace LanmeRex.UI.ViewModels
{
    /// <summary>
    /// Result of one check on one roof; None until the check has run.
    /// </summary>
    public enum ValidationStatus
    {
        None,
        Valid,
        Invalid
    }
}
