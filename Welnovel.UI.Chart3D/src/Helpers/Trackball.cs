using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace Welnovel.UI.Chart3D.Helpers
{
    /// <summary>
    /// What the trackball turns, zooms and moves: the transforms of the rotating group, the camera and
    /// the element that delivers the mouse.
    /// </summary>
    public interface ITrackballClient
    {
        ScaleTransform3D ScaleTransform3D { get; }
        RotateTransform3D RotateTransform3D { get; }
        TranslateTransform3D TranslateTransform3D { get; }
        PerspectiveCamera Camera { get; }
        FrameworkElement EventSource { get; }
    }

    /// <summary>
    /// Left button drag rotates, right button drag moves, the wheel zooms. The state is kept here, so a
    /// rebuilt scene gets the same view through Test.
    /// </summary>
    public class Trackball
    {
        private ITrackballClient _client;
        private Point _previousPosition;
        /// <summary>
        /// Starts at the centre of the ball, the same point ProjectToTrackball gives for an element
        /// that has no size yet.
        /// </summary>
        private Vector3D _previousPosition3D = new Vector3D(0, 0, 1);
        private Quaternion _rotation = Quaternion.Identity;
        private double _scale = 1;
        private Vector3D _translation;

        public void Attach(ITrackballClient client)
        {
            _client = client;
            var element = client.EventSource;
            element.MouseDown += OnMouseDown;
            element.MouseUp += OnMouseUp;
            element.MouseMove += OnMouseMove;
            element.MouseWheel += OnMouseWheel;
        }

        /// <summary>
        /// Applies the kept rotation, zoom and move to the client's current transforms.
        /// </summary>
        public void Test()
        {
            // Before Attach there is no client, so nothing is applied. Each transform is optional,
            // and a null one is skipped.
            if (_client == null) return;
            if (_client.RotateTransform3D != null)
                _client.RotateTransform3D.Rotation = new AxisAngleRotation3D(_rotation.Axis, _rotation.Angle);
            if (_client.ScaleTransform3D != null)
            {
                _client.ScaleTransform3D.ScaleX = _scale;
                _client.ScaleTransform3D.ScaleY = _scale;
                _client.ScaleTransform3D.ScaleZ = _scale;
            }
            if (_client.TranslateTransform3D != null)
            {
                _client.TranslateTransform3D.OffsetX = _translation.X;
                _client.TranslateTransform3D.OffsetY = _translation.Y;
                _client.TranslateTransform3D.OffsetZ = _translation.Z;
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            var element = _client.EventSource;
            // Capture keeps MouseMove and MouseUp coming while a drag leaves the element.
            element.CaptureMouse();
            _previousPosition = e.GetPosition(element);
            // A drag starts from the press point, so the first move does not turn the scene from a
            // point left by an earlier drag.
            _previousPosition3D = ProjectToTrackball(element.ActualWidth, element.ActualHeight, _previousPosition);
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            _client.EventSource.ReleaseMouseCapture();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            var element = _client.EventSource;
            var currentPosition = e.GetPosition(element);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Rotate(currentPosition);
            }
            else if (e.RightButton == MouseButtonState.Pressed)
            {
                Move(currentPosition - _previousPosition);
            }
            _previousPosition = currentPosition;
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // WPF gives 120 per wheel notch. 120 / 1200 = 0.1, so one notch scales by e^0.1 ≈
            // 1.105, and one notch back divides by the same factor.
            _scale *= Math.Exp(e.Delta / 1200.0);
            Test();
        }

        private void Rotate(Point currentPosition)
        {
            var element = _client.EventSource;
            var currentPosition3D = ProjectToTrackball(element.ActualWidth, element.ActualHeight, currentPosition);
            var axis = Vector3D.CrossProduct(_previousPosition3D, currentPosition3D);
            var angle = Vector3D.AngleBetween(_previousPosition3D, currentPosition3D);
            _previousPosition3D = currentPosition3D;
            // Equal or opposite points give a zero cross product, which defines no axis, so that
            // step is dropped.
            if (axis.Length == 0 || double.IsNaN(angle)) return;

            // The axis is taken in camera space and turned into the scene's space.
            axis = ToWorld(axis);
            // Degrees throughout, as both AngleBetween and the Quaternion constructor use.
            // Multiplying on the left applies this step after the kept rotation.
            _rotation = new Quaternion(axis, -angle) * _rotation;
            Test();
        }

        private void Move(Vector delta)
        {
            var camera = _client.Camera;
            if (camera == null) return;
            var look = camera.LookDirection;
            var right = Vector3D.CrossProduct(look, camera.UpDirection);
            var up = Vector3D.CrossProduct(right, look);
            // A look direction parallel to the up direction leaves no screen plane, so the move is
            // dropped.
            if (right.Length == 0 || up.Length == 0) return;
            right.Normalize();
            up.Normalize();
            // With a look length of 10 on an element 500 high, each pixel moves 0.02. Max(1, …)
            // avoids dividing by zero before layout.
            var factor = look.Length / Math.Max(1.0, _client.EventSource.ActualHeight);
            // Screen Y grows downward, so up is subtracted.
            _translation += right * (delta.X * factor) - up * (delta.Y * factor);
            Test();
        }

        private Vector3D ToWorld(Vector3D axis)
        {
            var camera = _client.Camera;
            if (camera == null) return axis;
            var back = -camera.LookDirection;
            var right = Vector3D.CrossProduct(camera.UpDirection, back);
            var up = Vector3D.CrossProduct(back, right);
            if (right.Length == 0 || up.Length == 0 || back.Length == 0) return axis;
            right.Normalize();
            up.Normalize();
            back.Normalize();
            return right * axis.X + up * axis.Y + back * axis.Z;
        }

        private static Vector3D ProjectToTrackball(double width, double height, Point point)
        {
            // An element that has no size yet maps every point to the centre.
            if (width <= 0 || height <= 0) return new Vector3D(0, 0, 1);
            // Maps the element to -1..1 on both axes, with y flipped so that up is positive. For
            // example, x 150 on a width of 200 gives 0.5.
            var x = point.X / (width / 2) - 1;
            var y = 1 - point.Y / (height / 2);
            var z2 = 1 - x * x - y * y;
            // Points outside the unit circle land on the rim (z = 0) rather than taking the root
            // of a negative number.
            var z = z2 > 0 ? Math.Sqrt(z2) : 0;
            return new Vector3D(x, y, z);
        }
    }
}
