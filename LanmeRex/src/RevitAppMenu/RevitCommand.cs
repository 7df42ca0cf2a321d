/*
 * Describes one ribbon command: the names, class and assembly the menu helper binds to a button,
 * plus optional image, help, text and separator settings.
 */
using System.Reflection;

namespace LanmeRex.RevitAppMenu
{
    class RevitCommand
    {
        internal string CommandName { get; set; }  
        internal string DisplayName { get; set; }
        internal string ToolTip { get; set; }
        internal string LongDescription { get; set; }
        internal string ToolTipFile { get; set; }
        internal string ImageName { get; set; }
        internal string ClassName { get; set; }
        /// <summary>
        /// Defaults to this add-in's own assembly file.
        /// </summary>
        internal string AssemblyName { get; set; } = Assembly.GetExecutingAssembly().Location;
        internal string HelpUrl { get; set; }
        internal bool AddSeparator { get; set; } = false;
    }
}
