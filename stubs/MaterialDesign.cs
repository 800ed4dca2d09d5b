// Stand-in for the MaterialDesignThemes and MaterialDesignColors libraries, which the package
// registry here does not serve: only what AVPBG_Application.InitializeMaterialDesign calls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public class Card : ContentControl { }

    /// <summary>
    /// Only Standard is declared in this stub; the library's enum has further modes, such as
    /// Inverted and Dark.
    /// </summary>
    public enum ColorZoneMode { Standard }

    public static class ColorZoneAssist
    {
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.RegisterAttached("Mode", typeof(ColorZoneMode), typeof(ColorZoneAssist));

        public static void SetMode(DependencyObject element, ColorZoneMode value)
        {
            element.SetValue(ModeProperty, value);
        }
    }
}

namespace MaterialDesignColors
{
    public class Hue
    {
        public Hue(string name, Color color, Color foreground)
        {
            Name = name;
            Color = color;
            Foreground = foreground;
        }

        public string Name { get; }
        public Color Color { get; }
        public Color Foreground { get; }
    }
}
