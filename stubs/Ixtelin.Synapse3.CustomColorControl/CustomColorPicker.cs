// Stand-in for the maker's colour picker control: a row of colour swatches and a swatch that
// shows the chosen colour. Transparent is offered too when ShowTransparent is set.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixtelin.Synapse3.CustomColorControl
{
    /// <summary>
    /// Builds one horizontal row: the chosen-colour swatch, eight palette buttons, then a
    /// Transparent button that stays collapsed until ShowTransparent is set true. The picker starts
    /// at White. Clicking any button sets Color and raises ColorChanged, while setting Color in
    /// code only repaints the chosen swatch.
    /// </summary>
    public class CustomColorPicker : UserControl
    {
        private static readonly Color[] Palette =
        {
            Colors.Red, Colors.Orange, Colors.Yellow, Colors.Lime, Colors.Cyan, Colors.Blue, Colors.Magenta, Colors.White
        };

        private readonly Border _chosen = new Border { Width = 24, Height = 24, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) };
        private readonly Button _transparent;
        private Color _color;
        private bool _showTransparent;

        public CustomColorPicker()
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal };
            row.Children.Add(_chosen);
            foreach (Color color in Palette)
            {
                row.Children.Add(Swatch(color, color.ToString()));
            }
            _transparent = Swatch(Colors.Transparent, "Transparent");
            _transparent.Content = "∅";
            _transparent.Visibility = Visibility.Collapsed;
            row.Children.Add(_transparent);
            Content = row;
            Color = Colors.White;
        }

        /// <summary>
        /// The user picked a colour.
        /// </summary>
        public event EventHandler<ColorSelectedEventArgs> ColorChanged;

        /// <summary>
        /// The chosen colour; setting it shows it without raising ColorChanged.
        /// </summary>
        public Color Color
        {
            get => _color;
            set
            {
                _color = value;
                _chosen.Background = new SolidColorBrush(value);
            }
        }

        /// <summary>
        /// Whether Transparent is offered.
        /// </summary>
        public bool ShowTransparent
        {
            get => _showTransparent;
            set
            {
                _showTransparent = value;
                _transparent.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private Button Swatch(Color color, string name)
        {
            var swatch = new Button { Width = 20, Height = 20, Margin = new Thickness(2, 0, 0, 0), Background = new SolidColorBrush(color), ToolTip = name };
            swatch.Click += (sender, e) =>
            {
                Color = color;
                ColorChanged?.Invoke(this, new ColorSelectedEventArgs(color));
            };
            return swatch;
        }

        public class ColorSelectedEventArgs : EventArgs
        {
            public ColorSelectedEventArgs(Color color)
            {
                Color = color;
            }

            public Color Color { get; }
        }
    }
}
