/*
 * A WPF view model that exposes the model's data and actions to the window by reading and writing
 * straight through to the model's fields, with no copies of its own. The two commands call the
 * model's close and align methods. The sheet and alignment index setters store the new value and
 * then have the model rebuild its sheet list. The application subscribes Model_PropertyChanged to
 * the model's PropertyChanged event, and that handler re-raises the matching names on this object
 * so the bindings refresh.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Input;
using System.Diagnostics;
using System.Reflection;
using System.ComponentModel;
using System;
using System.Windows;
using static Align_ViewPorts_By_Grids.Model.AVPBG_Model;
using System.Collections.ObjectModel;

namespace Align_ViewPorts_By_Grids.ViewModel
{
    public class AVPBG_ViewModel : INotifyPropertyChanged
    {
        #region ICommand
        //Закриване на прозореца
        public ICommand ButtonClose
        {
            get
            {
                // A new RelayCommand is built on every read, with no canExecute predicate, so the
                // command is always executable and ignores its parameter.
                return new RelayCommand(o => { AVPBG_Model.button_close(); });
            }
        }

        //ICommand функция - AVPBG
        public ICommand ButtonAlign
        {
            get
            {
                // Always executable as well; whether aligning is allowed is exposed separately
                // through AlignEnabled.
                return new RelayCommand(o => { AVPBG_Model.button_align(); });
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            // Raising only when a handler is attached avoids invoking a null event when nothing is
            // bound yet.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        //vm бележи къде е намесен ViewMOdel,затова е изцяло в него - target this title on ViewModel
        #region Application Title
        public string ApplicationTitle
        {
            get
            {
                //Get product name from Assembly
                System.Reflection.Assembly curAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                string ver_year = System.Diagnostics.FileVersionInfo.GetVersionInfo(curAssembly.Location).ProductName;
                //get product version
                Version version = curAssembly.GetName().Version;
                //return the window title
                return ver_year +
                         string.Format(" v{0}.{1}.{2}", version.Major, version.Minor, version.Build) + " * PREVIEW DEVELOPMENT VERSION *";
            }
        }
        #endregion

        public ObservableCollection<Align_ViewPorts_By_Grids.Model.AVPBG_Model.Sheet2Align> Sheets
        {
            // Binds the model's collection itself, so changes made through the model show up here
            // without copying.
            get => AVPBG_Model.sheets;
            set => AVPBG_Model.sheets = value;
        }
        public ObservableCollection<Align_ViewPorts_By_Grids.Model.AVPBG_Model.ComboSheet> ComboSheets
        {
            get => AVPBG_Model.combo_sheets;
            set => AVPBG_Model.combo_sheets = value;
        }
        public int SelectedSheetIndex
        {
            get => AVPBG_Model.selected_sheet_index;
            set
            {
                // The index is stored before recreate_sheet_list runs, and the rebuild happens on
                // every set, even when the value is unchanged.
                AVPBG_Model.selected_sheet_index = value;
                AVPBG_Model.recreate_sheet_list();
            }
        }
        public int SelectedAlignmentIndex
        {
            get => AVPBG_Model.selected_alignment_index;
            set
            {
                // Same order as SelectedSheetIndex: store the alignment choice, then rebuild the
                // sheet list.
                AVPBG_Model.selected_alignment_index = value;
                AVPBG_Model.recreate_sheet_list();
            }
        }
        public Boolean AlignEnabled
        {
            get => AVPBG_Model.align_enabled;
            set => AVPBG_Model.align_enabled = value;
        }
        public Visibility NothingSelected
        {
            get
            {
                // A true flag shows the nothing-selected image; any other value collapses it.
                if (AVPBG_Model.nothing_selected == true)
                    return Visibility.Visible;
                else return Visibility.Collapsed;
            }
            set => AVPBG_Model.nothing_selected = false;
        }


        internal Model.AVPBG_Model AVPBG_Model { get => _AVPBG_Model; set => _AVPBG_Model = value; }
        private Align_ViewPorts_By_Grids.Model.AVPBG_Model _AVPBG_Model;
        /// <summary>
        /// AlignEnabled and NothingSelected are re-raised for every model change whatever its name,
        /// while ComboSheets and Sheets are re-raised only when the model names them exactly.
        /// </summary>
        public void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //Show/Hide Align button
            RaisePropertyChanged("AlignEnabled");

            //show nothing selected image
            RaisePropertyChanged("NothingSelected");

            //Update combobox with sheets
            if (e.PropertyName == "ComboSheets")
                RaisePropertyChanged("ComboSheets");

            if (e.PropertyName == "Sheets")
                RaisePropertyChanged("Sheets");
        }

        #region class RelayCommand
        public class RelayCommand : ICommand
        {
            //private methods
            private readonly Action<object> _execute;
            private readonly Predicate<object> _canExecute;

            /// <summary>
            /// Creates a new command that executes <paramref name="execute"/> and can be canceled by methods on <paramref name="canExecute"/>.
            /// </summary>
            /// <param name="execute">defines command to be executed and when can be done.</param>
            /// <param name="canExecute">defines methods to execute command</param>
            /// <exception cref="ArgumentNullException">
            /// If <paramref name="execute"/> is <see langword="null"/>.
            /// </exception>
            public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
            {
                if (execute == null)
                {
                    // Rejecting a null action here means Execute never has to check for it.
                    throw new ArgumentNullException("execute");
                }
                this._execute = execute;
                this._canExecute = canExecute;
            }

            public bool CanExecute(object parameter)
            {
                // A null predicate means the command is always executable.
                return this._canExecute == null || this._canExecute(parameter);
            }

            public event EventHandler CanExecuteChanged
            {
                // Hooking CommandManager.RequerySuggested lets WPF re-query CanExecute whenever it
                // decides input state may have changed, with no manual raising.
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }

            public void Execute(object parameter)
            {
                // A null parameter is replaced with the string "<N/A>", so the action never
                // receives null.
                this._execute(parameter ?? "<N/A>");
            }
        }
        #endregion
    }
}
