/*
 * Holds the dialog caption and the ribbon tab and panel names used when the menu is built.
 */
namespace LanmeRex
{
    class QuaterexAppInfo
    {
        internal static string MESSAGE_DIALOG_CAPTION = "Roof Designer";
        internal static string RIBBON_PANEL_NAME = "DorraVel LanmeRex";
        internal static string TAB_NAME = "LanmeRex";
    }
}
