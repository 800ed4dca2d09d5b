using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using System.Windows.Media.Imaging;
using System.IO;
using Autodesk.Revit.Exceptions;

namespace Align_ViewPorts_By_Grids
{
    /// <summary>
    /// Ribbon entry point for the add-in; it builds one tab, one panel and one push button at
    /// startup.
    /// </summary>
    public class AVPBG_ApplicationRibbon : IExternalApplication
    {
        //Add-in Path
        static string AddInPath = typeof(AVPBG_ApplicationRibbon).Assembly.Location;
        //Button Icons Folder
        static string ButtonIconsFolder = Path.GetDirectoryName(AddInPath);

        public Result OnStartup(UIControlledApplication application)
        {
            //Create PushButton
            PushButtonData pbd1 = new PushButtonData("Align ViewPorts by Grids",
                                                    "Align ViewPorts\n(By Grids)",
                                                    AddInPath,
                                                    "Align_ViewPorts_By_Grids.AVPBG_Application");

            //Set images for PushButton - Icon
            pbd1.LargeImage = new BitmapImage(new Uri(System.IO.Path.Combine(ButtonIconsFolder, "telsatra_32.png"), UriKind.Absolute));

            //Create List of PushButtons for Ribbon
            IList<PushButtonData> pbuttons = new List<PushButtonData>()
			{
				pbd1
			};

            //Create Ribbon
            //Flag to check if tab was created
            bool tab_created = true;
            //The name of the panel where all the PushButtons are to be grouped.
            string ribbon_panel_name = "Tools";

            //Tab name
            string tab_name = "Telsatra Labs";
            // CreateRibbonTab throws when the tab already exists, so an exception here does not by
            // itself mean the tab is unusable.
            try
            {
                //Tab and Panel
                application.CreateRibbonTab(tab_name);
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                // With the flag false the panel is created on the shared Add-Ins tab instead of
                // the custom tab.
                tab_created = false;
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException)
            {
                //If this exception is received, then the Tab is created - set the flag
                tab_created = true;
            }

            // Stays null only if panel lookup and creation both yield nothing, in which case no
            // button is added.
            RibbonPanel ribbon_panel = null;
            //If the Tab has been created, add the Panel to the Tab
            if (tab_created == true)
            {
                //Create Panel for PushButtons
                ribbon_panel = GetOrCreateRibbonPanel(application, tab_name, ribbon_panel_name);
            }
            else
            {
                //Create Panel for PushButtons
                ribbon_panel = GetOrCreateRibbonPanel(application, "", ribbon_panel_name);
            }

            //Create and show PushButtons
            if (ribbon_panel != null)
            {
                foreach (PushButtonData p in pbuttons)
                {
                    // The full class name passed to PushButtonData must match the IExternalCommand
                    // type, or clicking the button fails to load the command.
                    ribbon_panel.AddItem(p);
                }
            }

            //Return
            return Result.Succeeded;
        }

        //Get or create ribbon panel
        private RibbonPanel GetOrCreateRibbonPanel(UIControlledApplication uiapp, string tab_name, string panel_name)
        {
            RibbonPanel ribbonPanel = null;

            // An empty tab name means the panel goes on the default Add-Ins tab, which
            // GetRibbonPanels() with no argument lists.
            if (tab_name != "")
            {
                // Търсим съществуващият панел, като използваме името на раздела и името на панела
                ribbonPanel = uiapp.GetRibbonPanels(tab_name).Where(t => t.Name == panel_name).FirstOrDefault();

                // Ако панелът не съществува, създаваме нов в същият раздел
                if (ribbonPanel == null)
                {
                    // Looking the panel up first avoids a duplicate-name exception when the panel
                    // already exists on this tab.
                    ribbonPanel = uiapp.CreateRibbonPanel(tab_name, panel_name);
                }
            }
            else
            {
                // Търсим съществуващият панел само по името на панела.
                ribbonPanel = uiapp.GetRibbonPanels().Where(t => t.Name == panel_name).FirstOrDefault();

                // Ако панелът не съществува, създаваме нов
                if (ribbonPanel == null)
                {
                    // Same lookup-then-create rule as above, but against the default tab.
                    ribbonPanel = uiapp.CreateRibbonPanel(panel_name);
                }
            }
            //Return
            return ribbonPanel;
        }

        public Result OnShutdown(UIControlledApplication a)
        {
            return Result.Succeeded;
        }
    } 
}
