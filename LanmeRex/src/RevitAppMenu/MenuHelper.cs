/*
 * Builds the add-in's ribbon tab and panel from the command table in RevitMenuItem.Items. Each
 * table entry with one command becomes a push button. An entry with more becomes a pulldown: its
 * first command supplies the pulldown's name, text and image, and its remaining commands become
 * push buttons inside it. Button data is filled from the command's names, assembly path and class,
 * with an optional image, help link, description and tooltip. Images come from embedded resources,
 * and a missing or unreadable one gives null.
 */
using System.IO;
using System.Reflection;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

namespace LanmeRex.RevitAppMenu
{
    class MenuHelper
    {   
        internal static readonly string TabName = QuaterexAppInfo.TAB_NAME;
        internal static readonly string RibbonPanelName = QuaterexAppInfo.RIBBON_PANEL_NAME;   
        internal static readonly string Location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        
        internal static void CreateMenu(UIControlledApplication application)
        {
            application.CreateRibbonTab(TabName);
            // The panel is created under the tab made just above, so the tab must exist first.
            var ribbonPanel = application.CreateRibbonPanel(TabName, RibbonPanelName);

            PulldownButton pulldownButton = null;
            PushButton pushButton = null;

            if (ribbonPanel != null)
            {
                // Entries are added in the table's enumeration order, which sets the button order
                // on the panel.
                foreach (var menuItem in RevitMenuItem.Items)
                {
                    // Example: an entry with three commands gives one pulldown from the first and
                    // two push buttons inside it; an entry with one command gives a single push
                    // button.
                    if (menuItem.Value.Count == 1)
                    {
                        pushButton = AddPushButton(ribbonPanel, menuItem.Value[0]);
                        // In both branches, a separator follows the entry only when its first
                        // command asks for one.
                        if (menuItem.Value[0].AddSeparator)
                            ribbonPanel.AddSeparator();
                    }
                    else
                    {
                        // The first command only describes the pulldown; its ClassName and
                        // AssemblyName are never read here.
                        pulldownButton = AddPullDownButton(ribbonPanel, menuItem.Value[0]);

                        for (var index = 1; index < menuItem.Value.Count; index++)
                        {
                            pushButton = AddPushButton(pulldownButton, menuItem.Value[index]);
                        }

                        if (menuItem.Value[0].AddSeparator)
                            ribbonPanel.AddSeparator();
                    }
                }

            }
        }

        private static PulldownButton AddPullDownButton(RibbonPanel ribbonPanel, RevitCommand commandInfo)
        {
            var pullDownButtonData = CreatePullDownButtonData(commandInfo);
            PulldownButton pullDownButton = (PulldownButton)ribbonPanel.AddItem(pullDownButtonData);

            return pullDownButton;
        }

        private static PushButton AddPushButton(RibbonPanel ribbonPanel, RevitCommand commandInfo)
        {
            var pushButtonData = CreatePushButtonData(commandInfo);
            return (PushButton)ribbonPanel.AddItem(pushButtonData);
        }

        private static PushButton AddPushButton(PulldownButton pulldownButton, RevitCommand commandInfo)
        {
            var pushButtonData = CreatePushButtonData(commandInfo);

            return pulldownButton.AddPushButton(pushButtonData);
        }

        /// <summary>
        /// Pulldown data takes only a name and text, so no command class is bound to it.
        /// </summary>
        private static PulldownButtonData CreatePullDownButtonData(RevitCommand commandInfo)
        {
            PulldownButtonData pullDownButtonData = new PulldownButtonData(commandInfo.CommandName, commandInfo.DisplayName);

            // Both sizes come from the same name: the 32x32 resource for the large image and the
            // 16x16 resource for the small one.
            if (!string.IsNullOrEmpty(commandInfo.ImageName))
            {
                pullDownButtonData.LargeImage = GetImage(commandInfo.ImageName, true);
                pullDownButtonData.Image = GetImage(commandInfo.ImageName, false);

            }

            if (!string.IsNullOrEmpty(commandInfo.HelpUrl))
            {
                pullDownButtonData.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, commandInfo.HelpUrl));
            }

            if (!string.IsNullOrEmpty(commandInfo.LongDescription))
            {
                pullDownButtonData.LongDescription = commandInfo.LongDescription;
            }

            if (!string.IsNullOrEmpty(commandInfo.ToolTip))
            {
                pullDownButtonData.ToolTip = commandInfo.ToolTip;
            }

            return pullDownButtonData;
        }

        private static PushButtonData CreatePushButtonData(RevitCommand commandInfo)
        {
            // The assembly path and class name tie the button to the command Revit runs when it is
            // pressed.
            PushButtonData pushButtonData = new PushButtonData(commandInfo.CommandName, commandInfo.DisplayName, commandInfo.AssemblyName, commandInfo.ClassName);

            if (!string.IsNullOrEmpty(commandInfo.ImageName))
            {
                pushButtonData.LargeImage = GetImage(commandInfo.ImageName, true);
                pushButtonData.Image = GetImage(commandInfo.ImageName, false);

            }

            if (!string.IsNullOrEmpty(commandInfo.HelpUrl))
            {
                pushButtonData.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, commandInfo.HelpUrl));
            }

            if (!string.IsNullOrEmpty(commandInfo.LongDescription))
            {
                pushButtonData.LongDescription = commandInfo.LongDescription;
            }

            if (!string.IsNullOrEmpty(commandInfo.ToolTip))
            {
                pushButtonData.ToolTip = commandInfo.ToolTip;
            }

            return pushButtonData;
        }

        /// <summary>
        /// Loads an embedded PNG named after the image and its size. For example, "RoofSlope" with
        /// isLarge true gives "LanmeRex.Resources.RoofSlope32x32.png".
        /// </summary>
        private static BitmapImage GetImage(string name, bool isLarge)
        {
            try
            {
                // The resource name is built from a fixed prefix, so an image is found only if it
                // is embedded under that namespace and suffix.
                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("LanmeRex.Resources." + name + (isLarge ? "32x32" : "16x16") + ".png"))
                {
                    // If no resource has that name, the method falls through and returns null, and
                    // the button gets no image.
                    if (stream != null)
                    {
                        var bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        bitmap.StreamSource = stream;
                        // The image is decoded at EndInit, before the stream is disposed.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.EndInit();

                        return bitmap;
                    }


                }
            }
            catch { }
            // Also reached when decoding throws, since the catch swallows the error.
            return null;
        }

    }
}
