// Stand-in for the maker's spinner control: the value between a minus and a plus button, which
// step it by 1 within 0 to 100.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Ixtelin.Synapse3.DoubleValueControls
{
    public class QuickSpinnerControl : UserControl
    {
        private readonly TextBlock _text = new TextBlock { MinWidth = 32, TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        private double _value;

        public QuickSpinnerControl()
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal };
            row.Children.Add(Step("-", -1));
            row.Children.Add(_text);
            row.Children.Add(Step("+", 1));
            Content = row;
            Value = 0;
        }

        /// <summary>
        /// The user changed the value.
        /// </summary>
        public event EventHandler OnValueChanged;

        /// <summary>
        /// The value shown; setting it does not raise OnValueChanged.
        /// </summary>
        public double Value
        {
            get => _value;
            set
            {
                _value = value;
                _text.Text = value.ToString(CultureInfo.CurrentCulture);
            }
        }

        private RepeatButton Step(string label, int step)
        {
            var button = new RepeatButton { Content = label, Width = 20 };
            button.Click += (sender, e) =>
            {
                double next = Math.Max(0, Math.Min(100, Value + step));
                if (next != Value)
                {
                    Value = next;
                    OnValueChanged?.Invoke(this, EventArgs.Empty);
                }
            };
            return button;
        }
    }
}
