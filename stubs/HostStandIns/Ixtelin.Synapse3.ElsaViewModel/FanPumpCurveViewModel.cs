// Stand-in for the host program's view model of a fan or pump curve: nine points on a 480 by 360
// canvas. The device that would take the curve is not here: applying it writes it to the log.
using Ixtelin.Synapse3.Logging;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixtelin.Synapse3.ElsaViewModel
{
    public class FanPumpCurveViewModel : INotifyPropertyChanged
    {
        private readonly Point[] _points = new Point[9];

        public FanPumpCurveViewModel()
        {
            PointsChangedCommand = new RelayCommand(() => RzLogger.WriteLogs("Curve applied: " + GetPointCollection()));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Point Point1 { get => _points[0]; set => SetPoint(value, 0); }
        public Point Point2 { get => _points[1]; set => SetPoint(value, 1); }
        public Point Point3 { get => _points[2]; set => SetPoint(value, 2); }
        public Point Point4 { get => _points[3]; set => SetPoint(value, 3); }
        public Point Point5 { get => _points[4]; set => SetPoint(value, 4); }
        public Point Point6 { get => _points[5]; set => SetPoint(value, 5); }
        public Point Point7 { get => _points[6]; set => SetPoint(value, 6); }
        public Point Point8 { get => _points[7]; set => SetPoint(value, 7); }
        public Point Point9 { get => _points[8]; set => SetPoint(value, 8); }

        /// <summary>
        /// Applies the curve once the user lets go of a point.
        /// </summary>
        public ICommand PointsChangedCommand { get; }

        /// <summary>
        /// A new collection of the nine points, Point1 first.
        /// </summary>
        public PointCollection GetPointCollection()
        {
            return new PointCollection(_points);
        }

        /// <summary>
        /// Sets the point at index 0 to 8 (Point1 to Point9) and raises PropertyChanged for it.
        /// </summary>
        public void SetPoint(Point point, int index)
        {
            _points[index] = point;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Point" + (index + 1)));
        }
    }
}
