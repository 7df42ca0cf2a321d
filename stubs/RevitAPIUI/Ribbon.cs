// Stand-in for Revit's API (RevitAPIUI.dll): Revit is a CAD host and is not rebuilt here. It
// holds only what the LanmeRex add-in calls, doing plain in-memory work (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// What an add-in sees at startup: the ribbon's tabs and panels.
    /// </summary>
    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();

        public event EventHandler<IdlingEventArgs> Idling;

        public void CreateRibbonTab(string tabName)
        {
            if (tabs.ContainsKey(tabName))
                throw new ArgumentException("The tab \"" + tabName + "\" already exists.");
            tabs.Add(tabName, new List<RibbonPanel>());
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panel = new RibbonPanel();
            tabs[tabName].Add(panel);
            return panel;
        }

        /// <summary>
        /// Every panel on every tab, in the order they were made.
        /// </summary>
        public List<RibbonPanel> GetRibbonPanels()
        {
            return tabs.Values.SelectMany(panels => panels).ToList();
        }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            var item = itemData is PushButtonData pushButtonData ? new PushButton(pushButtonData) : (RibbonItem)new PulldownButton();
            items.Add(item);
            return item;
        }

        /// <summary>
        /// A separator is not an item, so it is not listed.
        /// </summary>
        public void AddSeparator()
        {
        }

        public IList<RibbonItem> GetItems()
        {
            return items;
        }
    }

    public enum ContextualHelpType
    {
        Url
    }

    /// <summary>
    /// Help that the button's F1 key opens.
    /// </summary>
    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
        }
    }

    public abstract class RibbonItemData
    {
        private ContextualHelp contextualHelp;

        protected RibbonItemData(string name, string text)
        {
        }

        public string LongDescription { get; set; }
        public string ToolTip { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }

        public void SetContextualHelp(ContextualHelp contextualHelp)
        {
            this.contextualHelp = contextualHelp;
        }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class PulldownButtonData : RibbonItemData
    {
        public PulldownButtonData(string name, string text) : base(name, text)
        {
        }
    }

    public abstract class RibbonItem
    {
    }

    /// <summary>
    /// A click creates ClassName from AssemblyName and runs it as an external command.
    /// </summary>
    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData pushButtonData)
        {
            AssemblyName = pushButtonData.AssemblyName;
            ClassName = pushButtonData.ClassName;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class PulldownButton : RibbonItem
    {
        private readonly List<PushButton> buttons = new List<PushButton>();

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            var button = new PushButton(buttonData);
            buttons.Add(button);
            return button;
        }
    }
}
