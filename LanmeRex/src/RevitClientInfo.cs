/*
 * Holds the Revit version as a fixed string.
 */
namespace LanmeRex
{
    internal static class RevitClientInfo
    {
        internal static readonly string RevitVersion = "2023";      
    }
}
