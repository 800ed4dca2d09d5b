using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Diagnostics;

namespace Align_ViewPorts_By_Grids
{
    /// <summary>
    /// Manual mode means the command and its helpers must open and commit their own transactions.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class AVPBG_Application : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // This has to run before the window is built so the MaterialDesign assemblies are
            // loaded when the XAML resolves them.
            InitializeMaterialDesign();

            //ViewModel - това е новото View Model на базата на което е изграден WPF-то. А .MODEL подадения в него е баазан на MODEL класа,който държи молекулата. Общо три класа заедно с WPF-то.
            Align_ViewPorts_By_Grids.ViewModel.AVPBG_ViewModel vm = new ViewModel.AVPBG_ViewModel();
            // The model gets the command data so it can reach the active document and UI.
            vm.AVPBG_Model = new Model.AVPBG_Model(commandData);

            //Model - наследява INotifyPropertyChanged и е ключов за комуникацията между слоевете
            vm.AVPBG_Model.PropertyChanged += vm.Model_PropertyChanged;

            using (Align_ViewPorts_By_Grids.View.AVPBG_View wpf_window = new View.AVPBG_View())
            {
                //avoid showing this form again on this revit process if it is already open and close form with revit
                System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(wpf_window);
                // Owning the window by the Revit main window keeps it in front of Revit and ties
                // it to Revit's lifetime.
                helper.Owner = Process.GetCurrentProcess().MainWindowHandle;

                wpf_window.DataContext = vm;

                //when the wpf form needs to be closed, we must dispose it here to properly closed
                vm.AVPBG_Model.OnRequestClose += (s, e) =>
                {
                    // Dispose closes the window, which ends ShowDialog and lets Execute return.
                    wpf_window.Dispose();
                };
                wpf_window.ShowDialog();
            }

            return Result.Succeeded;
        }

        private void InitializeMaterialDesign()
        {
            //Load assembly for http://materialdesigninxaml.net/ library - used for controls
            new MaterialDesignThemes.Wpf.Card();
            // These objects are made only to force the libraries to load; the instances and their
            // colours are never used.
            new MaterialDesignColors.Hue("Dummy", System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White);
            MaterialDesignThemes.Wpf.ColorZoneAssist.SetMode(new System.Windows.Controls.GroupBox(), MaterialDesignThemes.Wpf.ColorZoneMode.Standard);
            new MaterialDesignColors.Hue("name", System.Windows.Media.Color.FromArgb(1, 2, 3, 4), System.Windows.Media.Color.FromArgb(1, 5, 6, 7));
        }
    }
}
