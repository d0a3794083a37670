using Microsoft.Win32;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.ElsaViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Ixtelin.Synapse3.ElsaControls
{
    /// <summary>
    /// Interaction logic for FanPumpModeControl.xaml
    /// </summary>
    public partial class FanPumpModeControl : UserControl
    {
        /// <summary>
        /// Stores the X and Y Position of points.
        /// </summary>
        Point movingPoints;

        /// <summary>
        /// Stores the Element which is selected for the point change.
        /// </summary>
        FrameworkElement _element;

        /// <summary>
        /// Stores the Index of selected element
        /// </summary>
        int movingPointIndex = -1;
        public FanPumpModeControl()
        {
            InitializeComponent();
            this.DataContextChanged += CurveInputGraph_DataContextChanged;
        }
        private void HelpBtn_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The tooltip is opened in code so it appears right away on hover instead of after the
            // normal tooltip delay.
            HelpBtnTooltip.IsOpen = true;
            HelpBtnTooltip.PlacementTarget = HelpBtn;
            HelpBtnTooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
        }

        private void HelpBtn_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            HelpBtnTooltip.IsOpen = false;
        }

        private void HelpBtn_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking opens it again in case it was closed while the mouse was still over the
            // button.
            HelpBtnTooltip.IsOpen = true;
            HelpBtnTooltip.PlacementTarget = HelpBtn;
            HelpBtnTooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
        }
        /// <summary>
        /// Search for when DataContext changed  to update the View shape of Curve.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurveInputGraph_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Let's unsubscribe from last object before replacing the data context with a new object
            var oldViewModel = e.OldValue as FanPumpCurveViewModel;
            if (oldViewModel != null)
            {
                oldViewModel.PropertyChanged -= CurveInputGraph_PropertyChanged;
            }
            if (e.NewValue != null)
            {
                // An exact type check is used, so a subclass of FanPumpCurveViewModel is not wired
                // up.
                if (e.NewValue.GetType() == typeof(FanPumpCurveViewModel))
                {
                    (this.DataContext as FanPumpCurveViewModel).PropertyChanged -= CurveInputGraph_PropertyChanged;

                    // Let's subscribe to new object that with replace the old data context.
                    (this.DataContext as FanPumpCurveViewModel).PropertyChanged += CurveInputGraph_PropertyChanged;

                    MainPolygon.Points = (this.DataContext as FanPumpCurveViewModel)?.GetPointCollection();
                }
            }
        }

        /// <summary>
        /// Event handle View Model property changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurveInputGraph_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the nine point properties redraw the curve; other view model changes leave the
            // polyline as it is.
            if (e.PropertyName == "Point1" ||
                 e.PropertyName == "Point2" ||
                 e.PropertyName == "Point3" ||
                 e.PropertyName == "Point4" ||
                 e.PropertyName == "Point5" ||
                 e.PropertyName == "Point6" ||
                 e.PropertyName == "Point7" ||
                 e.PropertyName == "Point8" ||
                 e.PropertyName == "Point9"
                 )
            {
                MainPolygon.Points = (this.DataContext as FanPumpCurveViewModel)?.GetPointCollection();
            }
        }

        /// <summary>
        /// Event handle for Mouse move.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FanPumpModeControl_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Every mouse move over the control is marked handled, so child elements never see
            // preview mouse moves.
            e.Handled = true;
            if (e.LeftButton == MouseButtonState.Pressed && _element != null)
            {
                // Moves only count while the pressed point holds mouse capture, so the drag keeps
                // working when the cursor leaves the button.
                if (_element.IsMouseCaptured)
                {
                    movingPoints = e.GetPosition(MainCanvas);
                    // The point is read fresh from the view model on each move, so edits made
                    // there between moves are not lost.
                    var point = (this.DataContext as FanPumpCurveViewModel).GetPointCollection()[movingPointIndex];
                    // Only Y follows the mouse; X keeps the value stored for this point, and the Y
                    // is rounded up to a whole pixel, so 101.2 becomes 102.
                    point.Y = Math.Ceiling(movingPoints.Y);
                    this.ValidatePoints(ref point);
                    (this.DataContext as FanPumpCurveViewModel).GetPointCollection()[movingPointIndex] = point;
                    (this.DataContext as FanPumpCurveViewModel)?.SetPoint(point, movingPointIndex);
                }
            }
        }

        private void ValidatePoints(ref Point points)
        {
            // Bounds are clamped first and the neighbour rule second, so the neighbour's Y wins
            // when the two disagree.
            CheckBoundaries(ref points);
            ValidateAgainstPreviousPoint(ref points);
        }

        private void ValidateAgainstPreviousPoint(ref Point points)
        {
            // Point 0 has no predecessor, so it is only clamped by CheckBoundaries.
            if (movingPointIndex > 0)
            {
                var point = (this.DataContext as FanPumpCurveViewModel).GetPointCollection()[movingPointIndex - 1];
                // Canvas Y grows downward, so keeping Y at or below the previous point's Y keeps
                // each point at or above it on screen; with the previous point at Y 120, a drag to
                // Y 150 is pulled back to 120.
                if (points.Y >= point.Y)
                {
                    points.Y = point.Y;
                }
                if (points.Y >= 360)
                {
                    points.Y = 360;
                }
            }
        }

        private static void CheckBoundaries(ref Point points)
        {

            // The limits 360 and 480 match the MainCanvas height and width in the XAML; change
            // them together.
            if (points.Y > 360)
            {
                points.Y = 360;
            }
            if (points.Y < 0)
            {
                points.Y = 0;
            }

            // X is clamped to the canvas width as well, although the drag itself never changes X.
            if (points.X > 480)
            {
                points.X = 480;
            }
            if (points.X < 0)
            {
                points.X = 0;
            }

        }

        /// <summary>
        /// Event handle for when user press the Left Button Down.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EllipsePoint_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
           
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if ((sender as FrameworkElement)?.Tag?.ToString() == "EllipsePoint")
                    {
                        _element = (FrameworkElement)sender;
                        // The point index is the last character of the button name, so only
                        // EllipsePoint0 to EllipsePoint9 map correctly; a name ending in a
                        // non-digit makes Convert.ToInt32 throw.
                        movingPointIndex = Convert.ToInt32(_element.Name?.Substring(_element.Name.Length - 1, 1));
                        _element?.CaptureMouse();
                        movingPoints = e.GetPosition(MainCanvas);
                    }
                }
        }

        /// <summary>
        /// Event handle for when user Release the Left Button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EllipsePoint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The release is ignored unless a drag was started, so the command runs once for each
            // drag and not on a stray button release.
            if (_element != null)
            {
                _element?.ReleaseMouseCapture();
                _element = null;
                // Resetting the index to -1 marks that no point is being dragged.
                movingPointIndex = -1;
                movingPoints = new Point();
                (this.DataContext as FanPumpCurveViewModel).PointsChangedCommand.Execute(null);
            }
        }
    }

    /// <summary>
    /// Class used to convert the Element Points Binding
    /// </summary>
    public class EllipsePointConverter : IValueConverter
    {
        /// <summary>
        /// Only convert Y properties.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value gives a null Point?, which returns null instead of a position.
            Point? thumbUpperLeftPoint = (Point?)value;
            if (!thumbUpperLeftPoint.HasValue)
            {
                return null;
            }

            // The 8 pixel shift moves the point button so it is centred on the curve point; with
            // parameter "left" the result is X - 8, otherwise Y - 8, so a point at (100, 50) gives
            // Left 92 and Top 42.
            return (string)parameter == "left" ? thumbUpperLeftPoint.Value.X - 8 : thumbUpperLeftPoint.Value.Y - 8;
        }

        /// <summary>
        /// Convert Back Property.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This binding is one way, so changes to the button position never go back to the
            // source.
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// Class used to convert the Text to Upper or Lower cases.
    /// </summary>
    public class CaseConverter : IValueConverter
    {
        /// <summary>
        ///  Case to convert.
        /// </summary>
        public CharacterCasing Case { get; set; }

        /// <summary>
        /// Constructor of the CaseConverter
        /// </summary>
        public CaseConverter()
        {
            this.Case = CharacterCasing.Upper;
        }

        /// <summary>
        /// Convert Text to Upper or lower cases
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = value as string;
            if (text != null)
            {
                switch (this.Case)
                {
                    case CharacterCasing.Lower:
                        return text.ToLower();
                    case CharacterCasing.Normal:
                        return text;
                    case CharacterCasing.Upper:
                        return text.ToUpper();
                    default:
                        return text;
                }
            }
            else
            {
                // Null or non-string input is shown as empty text.
                return string.Empty;
            }
        }

        /// <summary>
        ///  Convert Back Property.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
