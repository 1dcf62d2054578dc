// A stand-in for the CAD host's API: the ribbon, the add-in interfaces and the command's data.
// The host's own windows are not rebuilt; TaskDialog writes to the console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// Revit gives Failed the value -1. Here the values count up from Succeeded as 0, so Failed is
    /// 2, which matters only if a result is cast to int.
    /// </summary>
    public enum Result
    {
        Succeeded,
        Cancelled,
        Failed
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class UIDocument
    {
        public Document Document { get; set; }
    }

    public static class TaskDialog
    {
        public static void Show(string title, string text)
        {
            Console.WriteLine(title + ": " + text);
        }
    }

    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();

        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            if (!tabs.ContainsKey(tabName))
                throw new ArgumentException("Нет вкладки " + tabName);
            return tabs[tabName].ToList();
        }

        public void CreateRibbonTab(string tabName)
        {
            if (tabs.ContainsKey(tabName))
                throw new ArgumentException("Вкладка " + tabName + " уже есть");
            tabs.Add(tabName, new List<RibbonPanel>());
        }

        /// <summary>
        /// The tab must already exist; otherwise the dictionary throws KeyNotFoundException, where
        /// Revit throws ArgumentException. A second panel with the same name is simply added here,
        /// where Revit throws.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            RibbonPanel panel = new RibbonPanel { Name = panelName };
            tabs[tabName].Add(panel);
            return panel;
        }
    }

    public class RibbonItemData
    {
        public RibbonItemData(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; }

        public string Text { get; }
    }

    public class PulldownButtonData : RibbonItemData
    {
        public PulldownButtonData(string name, string text) : base(name, text)
        {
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

    public class RibbonItem
    {
        internal RibbonItem(RibbonItemData data)
        {
            ItemText = data.Text;
        }

        public string ItemText { get; }

        public string ToolTip { get; set; }

        public ImageSource LargeImage { get; set; }

        public ImageSource Image { get; set; }
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data) : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }

        public string AssemblyName { get; }

        public string ClassName { get; }
    }

    public class PulldownButton : RibbonItem
    {
        private readonly List<PushButton> buttons = new List<PushButton>();

        internal PulldownButton(PulldownButtonData data) : base(data)
        {
        }

        public PushButton AddPushButton(PushButtonData data)
        {
            PushButton button = new PushButton(data);
            buttons.Add(button);
            return button;
        }

        public IList<PushButton> GetItems()
        {
            return buttons.ToList();
        }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();

        internal RibbonPanel()
        {
        }

        public string Name { get; set; }

        public string Title { get; set; }

        public RibbonItem AddItem(RibbonItemData data)
        {
            RibbonItem item;
            if (data is PulldownButtonData pulldown)
                item = new PulldownButton(pulldown);
            else
                item = new PushButton((PushButtonData)data);
            items.Add(item);
            return item;
        }

        public IList<RibbonItem> GetItems()
        {
            return items.ToList();
        }
    }
}
