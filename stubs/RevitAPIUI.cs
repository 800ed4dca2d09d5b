// Stand-in for Revit's UI API (RevitAPIUI.dll): Revit is the host, a CAD system that is not on
// this machine. Only what the add-in calls; the public constructors of ExternalCommandData,
// UIApplication and UIDocument are the host's part, used by the tests.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// Only Succeeded is declared; Revit's Result also has Failed and Cancelled.
    /// </summary>
    public enum Result { Succeeded }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ElementSet { }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }

        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(UIDocument activeUIDocument) { ActiveUIDocument = activeUIDocument; }

        public UIDocument ActiveUIDocument { get; }
        public Autodesk.Revit.ApplicationServices.Application Application => ActiveUIDocument.Document.Application;
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }

        public Document Document { get; }
        public Selection.Selection Selection { get; } = new Selection.Selection();
        // No view is open on the stand-in's document.
        public View ActiveGraphicalView => null;
    }

    public class TaskDialog
    {
        /// <summary>
        /// Writes a line to the console and returns nothing; Revit shows a modal dialog and returns
        /// a TaskDialogResult.
        /// </summary>
        public static void Show(string title, string mainInstruction)
        {
            Console.WriteLine(title + ": " + mainInstruction);
        }
    }

    public class UIControlledApplication
    {
        // Panels by tab name; "" is the Add-Ins tab, which is always there.
        private readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>> { { "", new List<RibbonPanel>() } };

        internal UIControlledApplication() { }

        public void CreateRibbonTab(string tabName)
        {
            if (tabs.ContainsKey(tabName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The tab " + tabName + " already exists.");
            if (tabs.Count > 20)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("No more than 20 tabs can be made.");
            tabs.Add(tabName, new List<RibbonPanel>());
        }

        public List<RibbonPanel> GetRibbonPanels() => GetRibbonPanels("");

        public List<RibbonPanel> GetRibbonPanels(string tabName) => new List<RibbonPanel>(Tab(tabName));

        public RibbonPanel CreateRibbonPanel(string panelName) => CreateRibbonPanel("", panelName);

        /// <summary>
        /// Revit throws when the tab already has a panel of that name; this stub adds a second one.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            RibbonPanel panel = new RibbonPanel(panelName);
            Tab(tabName).Add(panel);
            return panel;
        }

        private List<RibbonPanel> Tab(string tabName)
        {
            if (!tabs.TryGetValue(tabName, out List<RibbonPanel> panels))
                throw new Autodesk.Revit.Exceptions.ArgumentException("There is no tab " + tabName + ".");
            return panels;
        }
    }

    public class RibbonPanel
    {
        private readonly List<PushButtonData> items = new List<PushButtonData>();

        internal RibbonPanel(string name) { Name = name; }

        public string Name { get; }

        /// <summary>
        /// Returns nothing here; Revit's AddItem returns the RibbonItem it created.
        /// </summary>
        public void AddItem(PushButtonData item) { items.Add(item); }
    }

    public class PushButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name;
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string Name { get; }
        public string Text { get; }
        public string AssemblyName { get; }
        public string ClassName { get; }
        public ImageSource LargeImage { get; set; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private List<ElementId> ids = new List<ElementId>();

        internal Selection() { }

        public ICollection<ElementId> GetElementIds() => new List<ElementId>(ids);

        public void SetElementIds(ICollection<ElementId> elementIds) { ids = new List<ElementId>(elementIds); }
    }
}
