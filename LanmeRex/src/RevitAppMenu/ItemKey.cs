namespace LanmeRex.RevitAppMenu
{
    /// <summary>
    /// Keys of the ribbon layout in RevitMenuItem, one per button.
    /// </summary>
    enum ItemKey
    {
        RoofSlopeValidationCommand,
        DrainageCheckCommand,
        UValueCommand
    }
}
