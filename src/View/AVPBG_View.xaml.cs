using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using System.Windows.Interop;
using static Align_ViewPorts_By_Grids.Model.AVPBG_Model;

namespace Align_ViewPorts_By_Grids.View
{
    /// <summary>
    /// Interaction logic for AVPBG_View.xaml
    /// </summary>
    public partial class AVPBG_View : Window, IDisposable
    {
        public AVPBG_View()
        {
            this.InitializeComponent();
        }
        // без този метод формата след като бъде затворен вече не може да бъде извикан из Revit
        // Явяваш се, причината за това е, че WPF Формата се държи като независима програма, а не се държи правилно с Revit
        // Разрешението на проблема е да се задължи формата да бъде инстанция на класа IDisposable, фиксатора, който е отговорен
        // за управлението на независимата програма. Т.е. когато формата е спряна, той трябва да бъде извикан, за да изчисти формата
        public void Dispose()
        {
            // Dispose only closes the window; with ShowDialog that ends the modal loop and hands
            // control back to the command.
            this.Close();
        }
    }
}
