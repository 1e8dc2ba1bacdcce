/*
 * Draws a WPF 3D surface chart of a float grid, with three labelled axes, a white backdrop and
 * lights, inside the MainViewPort declared in markup. Assigning Data3D triggers Render, which
 * rebuilds the whole scene: PrepareData derives extents and scales, DefineModel and DrawSurface
 * triangulate the grid, Axes draws bars, ticks and text, and DefineLights adds lighting. Every
 * mesh is filled through AddTriangle and AddPoint, which share one vertex dictionary that Render
 * clears first. Surface, axes and labels sit under a visual with public translate, scale and
 * rotate transforms. Each label's rotation is bound, through RotationConverter, to the negated
 * chart rotation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Welnovel.UI.Chart3D.Helpers;
using Welnovel.UI.Chart3D.Model;

namespace Welnovel.UI.Chart3D
{
    /// <summary>
    /// Interaction logic for Chart3D.xaml
    /// </summary>
    public partial class Chart3D : ITrackballClient
    {
        #region Constructors
        /// <summary>
        /// Holds the surface, axes, text and lights; it is rebuilt on each Render and placed under
        /// the transformed visual, so it moves with the chart's transforms.
        /// </summary>
        private Model3DGroup _mainModel3Dgroup;
        /// <summary>
        /// Holds the backdrop; its visual has no transform, so it stays put when the chart is
        /// rotated.
        /// </summary>
        private Model3DGroup _staticModel3Dgroup;
        /// <summary>
        /// Maps each vertex position to its index so that corners shared by neighbouring triangles
        /// are stored once; Render clears it at the start.
        /// </summary>
        private readonly Dictionary<Point3D, int> _pointDictionary = new Dictionary<Point3D, int>();
        private readonly LinearGradientBrush _gradientBrush;
        /// <summary>
        /// Starting camera elevation of 30 degrees above the horizontal plane.
        /// </summary>
        private const double VerticalAngle = Math.PI / 6;
        /// <summary>
        /// Starting camera azimuth of 150 degrees in the XZ plane.
        /// </summary>
        private const double HorizontalAngle = 5 * Math.PI / 6;
        /// <summary>
        /// Initial camera distance; PrepareData replaces it with a value derived from the grid
        /// size.
        /// </summary>
        private const double Radius = 1200;
        private int _xmin = 0;
        private int _xmax;
        private int _zmax;
        private int _zmin = 0;
        private double _ymin;
        private double _ymax;
        private double _xscale;
        private double _zscale;
        private double _yscale;
        /// <summary>
        /// Grid step in rows and columns; PrepareData sets both to 1, so every sample becomes a
        /// vertex.
        /// </summary>
        private int _dx;
        private int _dz;
        private Point _point;
        private MeshGeometry3D _surfaceMesh;
        /// <summary>
        /// Vertical factor applied to every sample value, so heights scale with the grid size
        /// rather than with the raw data range.
        /// </summary>
        private double _ky;
        private double _cameraVerticalAngle = VerticalAngle;
        private double _cameraHorizontalAngle = HorizontalAngle;
        private double _cameraRadius = Radius;
        private Trackball _trackball;
        /// <summary>
        /// Becomes true after the first render that had data; after that the camera is not
        /// repositioned, so re-rendering keeps the current camera.
        /// </summary>
        private bool _test;

        /// <summary>
        /// The callback re-renders the chart whenever a new Data3D value is assigned, including
        /// null, which leaves an empty scene.
        /// </summary>
        public static readonly DependencyProperty Data3DProperty = DependencyProperty.Register("Data3D", typeof(Data3D), typeof(Chart3D),
                    new FrameworkPropertyMetadata(null, DataChanged));

        public Chart3D()
        {
            // Created once and reused as the surface material on every render.
            _gradientBrush = CreateBrush();
            InitializeComponent();
        }

        private static void DataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = d as Chart3D;
            if (chart == null)
            {
                return;
            }

            chart.Render();
        }

        public Data3D Data3D
        {
            get { return (Data3D)this.GetValue(Data3DProperty); }
            set { this.SetValue(Data3DProperty, value); }
        }

        #endregion

        public void Render()
        {
            // Copies the children to an array first, because removing from the collection while
            // enumerating it would throw.
            foreach (var child in MainViewPort.Children.ToArray())
            {
                MainViewPort.Children.Remove(child);
            }

            _pointDictionary.Clear();
            _mainModel3Dgroup = new Model3DGroup();
            _staticModel3Dgroup = new Model3DGroup();
            var model = new ModelVisual3D
            {
                Content = _mainModel3Dgroup
            };

            var staticModel = new ModelVisual3D
            {
                Content = _staticModel3Dgroup
            };

            // The group applies translate, then scale, then rotate; the new instances replace the
            // public properties, so anything holding transforms from a previous Render no longer
            // affects the displayed model.
            var transform3DGroup = new Transform3DGroup();
            transform3DGroup.Children.Add(TranslateTransform3D = new TranslateTransform3D());
            transform3DGroup.Children.Add(ScaleTransform3D = new ScaleTransform3D());
            transform3DGroup.Children.Add(RotateTransform3D = new RotateTransform3D());
            model.Transform = transform3DGroup;

            MainViewPort.Children.Add(staticModel);
            MainViewPort.Children.Add(model);

            // Attached only once, so repeated renders do not attach the control again.
            if (_trackball == null)
            {
                _trackball = new Trackball();
                _trackball.Attach(this);
            }

            // With no data or an empty sample array, the viewport keeps only the two empty models
            // and the camera is left untouched.
            if (Data3D == null || !Data3D.Samples.OfType<float>().Any())
            {
                return;
            }

            PrepareData();
            DefineModel(_mainModel3Dgroup, Data3D.Samples);
            // The camera is positioned before Square, which reads Camera.LookDirection to orient
            // the backdrop.
            if (!_test)
            {
                UpdateCamera();
            }

            // Axes also reads the camera's directions to orient its text.
            Square();
            Axes();
            DefineLights();

            if (!_test)
            {
                UpdateCamera();
            }

            _test = true;

            _trackball.Test();
        }

        /// <summary>
        /// Builds a white backdrop in the static group. The reversed, normalized view direction of
        /// length 300 is crossed with plus and minus X and Z and scaled by 1000, giving two pairs
        /// of opposite corners perpendicular to the view. Both triangles share the leftUp to rigUp
        /// edge, and every corner is shifted 1500 along negative Z.
        /// </summary>
        private void Square()
        {
            var brush = Brushes.White;
            MeshGeometry3D mesh = new MeshGeometry3D();
            var lookDirection = Camera.LookDirection;
            lookDirection.Normalize();
            lookDirection = Vector3D.Multiply(lookDirection, -300);
            var leftUp = Vector3D.Multiply(Vector3D.CrossProduct(lookDirection, new Vector3D(1, 0, 0)), 1000);
            var rigUp = Vector3D.Multiply(Vector3D.CrossProduct(lookDirection, new Vector3D(-1, 0, 0)), 1000);
            var leftDown = Vector3D.Multiply(Vector3D.CrossProduct(lookDirection, new Vector3D(0, 0, -1)), 1000);
            var rigDown = Vector3D.Multiply(Vector3D.CrossProduct(lookDirection, new Vector3D(0, 0, 1)), 1000);

            AddTriangle(mesh, new Point3D(leftUp.X, leftUp.Y, leftUp.Z - 1500), new Point3D(rigUp.X, rigUp.Y, rigUp.Z - 1500), new Point3D(leftDown.X, leftDown.Y, leftDown.Z - 1500));
            AddTriangle(mesh, new Point3D(leftUp.X, leftUp.Y, leftUp.Z - 1500), new Point3D(rigUp.X, rigUp.Y, rigUp.Z - 1500), new Point3D(rigDown.X, rigDown.Y, rigDown.Z - 1500));

            // Emissive material on both faces makes the backdrop plain white whatever the lighting
            // and from either side.
            var model = new GeometryModel3D(mesh, new EmissiveMaterial(brush)) { BackMaterial = new EmissiveMaterial(brush) };
            _staticModel3Dgroup.Children.Add(model);
        }


        /// <summary>
        /// Derives scene extents from the data. Integer division sets the stretch: with 100 rows
        /// and 50 columns, _xscale is Max(50/100, 1) = 1 and _zscale is Max(100/50, 1) = 2, giving
        /// a footprint of about 100 by 100. _cameraRadius is 150 × 1.5 = 225 and _ky is 150 / 4 =
        /// 37.5. RowCount and ColumnCount must both be nonzero because they are divisors.
        /// </summary>
        private void PrepareData()
        {
            _dx = 1;
            _dz = 1;
            _xmin = 0;
            _xmax = Data3D.RowCount;
            _zmin = 0;
            _zmax = Data3D.ColumnCount;
            _xscale = Math.Max(_zmax / _xmax, 1);
            _zscale = Math.Max(_xmax / _zmax, 1);
            _cameraRadius = (_xmax + _zmax) * 1.5;
            // OfType enumerates every element of the two-dimensional array, so each of these calls
            // scans the whole grid.
            _ymax = Data3D.Samples.OfType<float>().Max();
            _ymin = Data3D.Samples.OfType<float>().Min();
            _ky = (_xmax + _zmax) / 4f;
        }

        /// <summary>
        /// Only the diffuse material goes into the group, and the same group serves as the back
        /// material, so the underside of the surface is drawn too.
        /// </summary>
        private void DefineModel(Model3DGroup modelGroup, float[,] values)
        {
            _surfaceMesh = new MeshGeometry3D();
            DrawSurface(_surfaceMesh, values);
            var group = new MaterialGroup();
            var diffuseMaterial = new DiffuseMaterial(_gradientBrush);
            var emissiveMaterial = new EmissiveMaterial(_gradientBrush);
            group.Children.Add(diffuseMaterial);
            var model = new GeometryModel3D(_surfaceMesh, group) { BackMaterial = group };

            modelGroup.Children.Add(model);
        }

        private void DefineStaticModel(Model3DGroup modelGroup)
        {
        }

        /// <summary>
        /// Centers the grid on the origin and turns each cell into two triangles. With 100 rows, cx
        /// is 50 and ix runs from 0 to 98, so row 99 is read only as the x + 1 neighbour, and x
        /// coordinates span -50 to 49 times _xscale. values is indexed [row, column] and must cover
        /// RowCount by ColumnCount.
        /// </summary>
        private void DrawSurface(MeshGeometry3D mesh, float[,] values)
        {
            float cx = _xmax / 2f;
            float cz = _zmax / 2f;

            for (int ix = _xmin; ix <= _xmax - _dx - 1; ix += _dx)
            {
                int x = ix;
                for (int iz = _zmin; iz <= _zmax - _dz - 1; iz += _dz)
                {
                    Point3D point1 = new Point3D((x - cx) * _xscale, values[x, iz] * _ky,
                        (iz - cz) * _zscale);

                    Point3D point2 = new Point3D((x - cx + _dx) * _xscale,
                        values[x + _dx, iz] * _ky,
                        (iz - cz) * _zscale);

                    Point3D point3 = new Point3D((x - cx) * _xscale, values[x, iz + _dz] * _ky,
                        (iz - cz + _dz) * _zscale);

                    Point3D point4 = new Point3D((x - cx + _dx) * _xscale,
                        values[x + _dx, iz + _dz] * _ky,
                        (iz - cz + _dz) * _zscale);

                    // The two triangles split the cell along the diagonal from point1 to point4.
                    AddTriangle(mesh, point1, point3, point4);
                    AddTriangle(mesh, point1, point4, point2);
                }
            }
        }

        /// <summary>
        /// Gray ambient light plus two light-gray directional lights pointing in opposite
        /// directions, so both the top and the underside of the surface receive direct light; they
        /// sit in the main group and turn with the chart.
        /// </summary>
        private void DefineLights()
        {
            var ambientLight = new AmbientLight(Colors.Gray);
            var directionalLight = new DirectionalLight(Colors.LightGray, new Vector3D(-1, -3, -2));
            var directionalLight1 = new DirectionalLight(Colors.LightGray, new Vector3D(1, 3, 2));
            _mainModel3Dgroup.Children.Add(ambientLight);
            _mainModel3Dgroup.Children.Add(directionalLight);
            _mainModel3Dgroup.Children.Add(directionalLight1);
        }

        private void DefineLStaticLights()
        {
            var ambientLight = new AmbientLight(Colors.Gray);
            var directionalLight = new DirectionalLight(Colors.LightGray, new Vector3D(-1, -3, -2));
            var directionalLight1 = new DirectionalLight(Colors.LightGray, new Vector3D(1, 3, 2));
            _staticModel3Dgroup.Children.Add(ambientLight);
            _staticModel3Dgroup.Children.Add(directionalLight);
        }

        /// <summary>
        /// Draws the three axes into one black mesh, with the bars placed 10 units outside the
        /// surface edges. thickness depends on the column count only: 512 columns give 512 / 512 /
        /// 3 ≈ 0.33. AxisCol, AxisRow and AxisResponse must all be set, because DrawAxis reads
        /// their fields.
        /// </summary>
        private void Axes()
        {
            var mesh = new MeshGeometry3D();

            int middleX = _xmax / 2;
            int middleZ = _zmax / 2;
            double thickness = _zmax / 512.0 / 3;

            var brush = Brushes.Black;

            // Display Z axis
            DrawAxis(mesh,
                new Point3D(-middleX * _xscale - 10, 0, -middleZ * _zscale),
                new Point3D(-middleX * _xscale - 10, 0, middleZ * _zscale),
                new Vector3D(-1, 0, 0), thickness, Data3D.AxisCol);

            // Display X axis
            DrawAxis(mesh,
                new Point3D(-middleX * _xscale, 0, -middleZ * _zscale - 10),
                new Point3D(middleX * _xscale, 0, -middleZ * _zscale - 10),
                new Vector3D(0, 0, -1), thickness, Data3D.AxisRow);

            // Display Y axis
            DrawAxis(mesh,
                new Point3D(-middleX * _xscale - 10, _ymin * _ky, -middleZ * _zscale - 10),
                new Point3D(-middleX * _xscale - 10, _ymax * _ky, -middleZ * _zscale - 10),
                new Vector3D(-1, 0, -1), thickness, Data3D.AxisResponse);

            // Black on both faces, so the bars show from any side; the text quads from DrawText
            // are added as separate models.
            var model = new GeometryModel3D(mesh,
                new DiffuseMaterial(brush)) { BackMaterial = new DiffuseMaterial(brush) };

            _mainModel3Dgroup.Children.Add(model);
        }

        /// <summary>
        /// Draws one axis bar, a tick every fifth of its length, a number at each tick and the axis
        /// name. vector points away from the chart and sets where ticks and text extend. The
        /// numbers interpolate from Min to Max along the bar: with Min 0, Max 10 and length 100,
        /// delta is 0.1, so the tick at 40 reads "4.0" in the current culture's format.
        /// </summary>
        private void DrawAxis(MeshGeometry3D mesh, Point3D firstPoint, Point3D secondPoint, Vector3D vector, double thickness, Axis3D axisInfo)
        {
            Vector3D lookDirection = Camera.LookDirection;
            lookDirection.Normalize();

            // The horizontal direction for text, perpendicular to the camera's up and view
            // directions at the moment of drawing.
            var up = Vector3D.CrossProduct(Camera.UpDirection, lookDirection);
            var fontHeight = 25.0 * thickness;
            var textBoxSize = 30.0 * thickness;

            // Perpendicular to both the outward vector and Y; it orients the cross-section of the
            // tick bars, which run along vector, so it is never parallel to them.
            var labelVector = Vector3D.CrossProduct(vector, new Vector3D(0, 1, 0));

            DrawLine(mesh, firstPoint, secondPoint, vector, thickness, true);

            // dv points from the second point back to the first, so stepping by -dv walks from
            // firstPoint toward secondPoint.
            var dv = firstPoint - secondPoint;
            double len = dv.Length;
            dv.Normalize();

            var delta = (axisInfo.Max - axisInfo.Min) / len;

            // The len > 0 test stops the loop when both ends coincide, because the step len / 5
            // would then be zero and never advance.
            for (double position = 0; len > 0 && position <= len; position += len / 5)
            {
                Point3D point1 = Point3D.Add(firstPoint, -dv * position);
                Point3D point2 = Point3D.Add(point1, vector * textBoxSize);

                DrawLine(mesh, point1, point2, labelVector, thickness, true);

                DrawText((position * delta + axisInfo.Min).ToString("F1"),
                    FontWeights.Normal,
                    Brushes.Black,
                    true,
                    fontHeight,
                    Point3D.Add(point2, vector * (textBoxSize + fontHeight)),
                    true,
                    up,
                    new Vector3D(0, 1, 0));
            }

            // The name is centered at the bar's midpoint and pushed outward past the tick numbers
            // by four font heights plus the tick length.
            var labelPointPosition = Point3D.Add(Point3D.Add(firstPoint, -(firstPoint - secondPoint) / 2), vector * (fontHeight * 4 + textBoxSize));

            DrawText(axisInfo.Name,
                FontWeights.Bold,
                Brushes.Black,
                true,
                fontHeight,
                labelPointPosition,
                true,
                up,
                new Vector3D(0, 1, 0));
        }

        /// <summary>
        /// Builds a box with a square cross-section around the segment, as 12 triangles, two per
        /// face. With extend, each end is pushed out by half the thickness so bars that meet
        /// overlap at the corners. up must not be parallel to the segment; otherwise the cross
        /// product is zero and ScaleVector yields non-finite coordinates.
        /// </summary>
        public void DrawLine(MeshGeometry3D mesh, Point3D point1, Point3D point2, Vector3D up, double thickness, bool extend)
        {
            var len = point2 - point1;
            if (extend)
            {
                var ext = ScaleVector(len, thickness / 2);
                point1 = point1 - ext;
                point2 = point2 + ext;
            }

            var upVec = ScaleVector(up, thickness / 2);
            // front is perpendicular to both the segment and upVec, so upVec and front together
            // span the box's cross-section.
            var front = Vector3D.CrossProduct(len, upVec);
            front = ScaleVector(front, thickness / 2);

            var bottomLeftFront = point1 + upVec + front;
            var bottomLeftBack = point1 - upVec + front;
            var topLeftFront = point1 + upVec - front;
            var topLeftBack = point1 - upVec - front;

            var bottomRightFront = point2 + upVec + front;
            var bottomRightBack = point2 - upVec + front;
            var topRightFront = point2 + upVec - front;
            var topRightBack = point2 - upVec - front;

            AddTriangle(mesh, bottomLeftFront, bottomLeftBack, bottomRightBack);
            AddTriangle(mesh, bottomLeftFront, bottomRightBack, bottomRightFront);

            AddTriangle(mesh, bottomLeftFront, bottomRightFront, topRightFront);
            AddTriangle(mesh, bottomLeftFront, topRightFront, topLeftFront);

            AddTriangle(mesh, topLeftFront, topRightFront, topRightBack);
            AddTriangle(mesh, topLeftFront, topRightBack, topLeftBack);


            AddTriangle(mesh, topLeftBack, topRightBack, bottomRightBack);
            AddTriangle(mesh, topLeftBack, bottomRightBack, bottomLeftBack);


            AddTriangle(mesh, bottomLeftFront, topLeftFront, topLeftBack);
            AddTriangle(mesh, bottomLeftFront, topLeftBack, bottomLeftBack);

            AddTriangle(mesh, bottomRightFront, bottomRightBack, topRightBack);
            AddTriangle(mesh, bottomRightFront, topRightBack, topRightFront);
        }

        /// <summary>
        /// Returns a vector in the direction of the input with the given length; a zero-length
        /// input divides by zero and gives non-finite components.
        /// </summary>
        public static Vector3D ScaleVector(Vector3D vector, double length)
        {
            var scale = length / vector.Length;
            return new Vector3D(vector.X * scale, vector.Y * scale, vector.Z * scale);
        }

        /// <summary>
        /// Draws text as a quad textured with a VisualBrush of a TextBlock and adds it to the main
        /// group. Width is estimated as character count times height, so "4.0" at height 8 gets a
        /// 24 by 8 quad. When isBasePointCenterPoint is set, basePoint becomes the center of the
        /// quad.
        /// </summary>
        public void DrawText(string text,
            FontWeight fontWeight,
            Brush textColor,
            bool isDoubleSided,
            double height,
            Point3D basePoint,
            bool isBasePointCenterPoint,
            Vector3D vectorOver,
            Vector3D vectorUp)
        {
            var textBlock = new TextBlock(new Run(text)) { Foreground = textColor, FontFamily = new FontFamily("Arial"), FontWeight = fontWeight };

            var textMaterial = new DiffuseMaterial { Brush = new VisualBrush(textBlock) };

            double width = text.Length * height;

            Point3D point1 = basePoint;

            if (isBasePointCenterPoint)
            {
                // Moves from the center to the corner from which point2, point3 and point4 are
                // then built.
                point1 = basePoint - width / 2 * vectorOver - height / 2 * vectorUp;
            }

            Point3D point2 = point1 + vectorUp * 1 * height;
            Point3D point3 = point1 + vectorOver * width;
            Point3D point4 = point1 + vectorUp * 1 * height + vectorOver * width;

            var mesh = new MeshGeometry3D();
            mesh.Positions = new Point3DCollection();
            mesh.Positions.Add(point1);
            mesh.Positions.Add(point2);
            mesh.Positions.Add(point3);
            mesh.Positions.Add(point4);

            // The duplicated vertices let the back face carry its own texture coordinates.
            if (isDoubleSided)
            {
                mesh.Positions.Add(point1);
                mesh.Positions.Add(point2);
                mesh.Positions.Add(point3);
                mesh.Positions.Add(point4);
            }

            mesh.TriangleIndices.Add(0);
            mesh.TriangleIndices.Add(3);
            mesh.TriangleIndices.Add(1);
            mesh.TriangleIndices.Add(0);
            mesh.TriangleIndices.Add(2);
            mesh.TriangleIndices.Add(3);

            // The reversed winding makes the copy face the other way, and its texture coordinates
            // are mirrored horizontally so the text still reads left to right from behind.
            if (isDoubleSided)
            {
                mesh.TriangleIndices.Add(4);
                mesh.TriangleIndices.Add(5);
                mesh.TriangleIndices.Add(7);
                mesh.TriangleIndices.Add(4);
                mesh.TriangleIndices.Add(7);
                mesh.TriangleIndices.Add(6);
            }

            // V runs downward in brush space, so point1 at the bottom gets V = 1 and the text
            // appears upright.
            mesh.TextureCoordinates.Add(new Point(0, 1));
            mesh.TextureCoordinates.Add(new Point(0, 0));
            mesh.TextureCoordinates.Add(new Point(1, 1));
            mesh.TextureCoordinates.Add(new Point(1, 0));
            if (isDoubleSided)
            {
                mesh.TextureCoordinates.Add(new Point(1, 1));
                mesh.TextureCoordinates.Add(new Point(1, 0));
                mesh.TextureCoordinates.Add(new Point(0, 1));
                mesh.TextureCoordinates.Add(new Point(0, 0));
            }

            var model = new GeometryModel3D(mesh, textMaterial);

            var transform = new Transform3DGroup();

            // Rotates about the label's own base point, so it changes only the label's orientation
            // and leaves its position to the chart's transform.
            var axisRotation = new RotateTransform3D
            {
                CenterX = basePoint.X,
                CenterY = basePoint.Y,
                CenterZ = basePoint.Z
            };

            transform.Children.Add(axisRotation);

            model.Transform = transform;

            // The label's rotation follows the chart's RotateTransform3D.Rotation with the angle
            // negated by RotationConverter, which cancels the chart's turn about the same axis so
            // the label keeps its orientation. The binding targets the RotateTransform3D created
            // in the current Render.
            var binding = new System.Windows.Data.Binding("Rotation") { Source = RotateTransform3D, Converter = new RotationConverter(), ConverterParameter = Camera };

            System.Windows.Data.BindingOperations.SetBinding(axisRotation, RotateTransform3D.RotationProperty, binding);

            _mainModel3Dgroup.Children.Add(model);
        }

        /// <summary>
        /// Gradient stops run from dark blue at offset 0 to dark red at offset 1; AddPoint sets
        /// each vertex's texture U from its height, so the surface colour follows height.
        /// </summary>
        LinearGradientBrush CreateBrush()
        {
            return new LinearGradientBrush
            {
                GradientStops =
                    {
                        new GradientStop(Colors.DarkRed, 1),
                        new GradientStop(Colors.Red, 0.88),
                        new GradientStop(Colors.Orange, 0.78),
                        new GradientStop(Colors.Yellow, 0.64),
                        new GradientStop(Colors.LightGreen, 0.48),
                        new GradientStop(Colors.Aqua, 0.30),
                        new GradientStop(Colors.Blue, 0.10),
                        new GradientStop(Colors.DarkBlue, 0)
                    }
            };
        }

        /// <summary>
        /// Appends one triangle by index, reusing any vertex already recorded in _pointDictionary.
        /// </summary>
        private void AddTriangle(MeshGeometry3D mesh, Point3D point1, Point3D point2, Point3D point3)
        {
            int index1 = AddPoint(mesh.Positions, mesh.TextureCoordinates, point1);
            int index2 = AddPoint(mesh.Positions, mesh.TextureCoordinates, point2);
            int index3 = AddPoint(mesh.Positions, mesh.TextureCoordinates, point3);

            mesh.TriangleIndices.Add(index1);
            mesh.TriangleIndices.Add(index2);
            mesh.TriangleIndices.Add(index3);
        }

        /// <summary>
        /// Returns the stored index for a position already seen in this render; otherwise it
        /// appends the position with a texture coordinate and records its index. U is the height
        /// clamped at zero, so every vertex at or below Y = 0 gets the same colour.
        /// </summary>
        private int AddPoint(Point3DCollection points, PointCollection textureCoords, Point3D point)
        {
            int index;
            if (_pointDictionary.TryGetValue(point, out index))
            {
                return index;
            }

            points.Add(point);
            _pointDictionary.Add(point, points.Count - 1);

            textureCoords.Add(new Point(Math.Max(point.Y, 0), 0));

            return points.Count - 1;
        }

        /// <summary>
        /// Recreated by every Render; holders of an older instance no longer affect the displayed
        /// model.
        /// </summary>
        public ScaleTransform3D ScaleTransform3D { get; private set; }
        public RotateTransform3D RotateTransform3D { get; private set; }
        public TranslateTransform3D TranslateTransform3D { get; private set; }

        /// <summary>
        /// Places the camera on a sphere around the origin from its radius, elevation and azimuth,
        /// looking at the origin with Y up. With radius 225, elevation 30° and azimuth 150°: y =
        /// 112.5, radiusAtHeight ≈ 194.9, x ≈ -168.8 and z ≈ 97.4. It does nothing if the viewport
        /// camera is not a PerspectiveCamera.
        /// </summary>
        private void UpdateCamera()
        {
            var perspectiveCamera = MainViewPort.Camera as PerspectiveCamera;

            if (perspectiveCamera == null)
            {
                return;
            }

            var y = _cameraRadius * Math.Sin(_cameraVerticalAngle);
            var radiusAtHeight = _cameraRadius * Math.Cos(_cameraVerticalAngle);
            var x = radiusAtHeight * Math.Cos(_cameraHorizontalAngle);
            var z = radiusAtHeight * Math.Sin(_cameraHorizontalAngle);

            perspectiveCamera.Position = new Point3D(x, y, z);
            perspectiveCamera.LookDirection = new Vector3D(-x, -y, -z);
            perspectiveCamera.UpDirection = new Vector3D(0, 1, 0);
        }

        /// <summary>
        /// Casts the viewport camera, so it throws if that camera is not a PerspectiveCamera;
        /// Square and DrawAxis depend on it.
        /// </summary>
        public PerspectiveCamera Camera
        {
            get { return (PerspectiveCamera)MainViewPort.Camera; }
        }

        /// <summary>
        /// Hands the chart itself to ITrackballClient as its event source.
        /// </summary>
        public FrameworkElement EventSource
        {
            get { return this; }
        }
    }

    /// <summary>
    /// Turns an AxisAngleRotation3D into a new one with the same axis and the negated angle, and
    /// works one way only: any other value gives null, and ConvertBack throws.
    /// </summary>
    class RotationConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var axisAngleRotation3D = value as AxisAngleRotation3D;

            if (axisAngleRotation3D == null)
            {
                return null;
            }

            var perspectiveCamera = parameter as PerspectiveCamera;

            return new AxisAngleRotation3D
            {
                Axis = axisAngleRotation3D.Axis,
                Angle = -axisAngleRotation3D.Angle
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
