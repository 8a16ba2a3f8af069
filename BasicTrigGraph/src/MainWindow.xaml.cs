/*
 * Draws an interactive unit circle beside a graph of the selected trigonometric function and keeps
 * both panes in step with a view model that holds the chosen angle and function. The constructor
 * builds two coordinate planes, each covered by a transparent overlay canvas. It wires plane
 * clicks, horizontal panning and view-model events so that any selection or view change redraws
 * both overlays, the connector line on the window-wide overlay, and the value panel.
 * RecomputeLayout sizes both planes from their containers and gives them one shared
 * pixels-per-unit scale, so a unit on the circle equals a unit on the graph. A sine sweep disables
 * input, advances an angle from 0 to 2π on a dispatcher timer, and restores normal drawing when it
 * ends; other helpers parse typed angles, render exact or decimal values as LaTeX, and rasterize a
 * visual to PNG or JPEG.
 */
using NumberSystem;
using DrawGraph;
using MathCalc;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Shapes;
using Brush = System.Windows.Media.Brush;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Threading;
using Path = System.Windows.Shapes.Path;
using System;
using Grid = System.Windows.Controls.Grid;

namespace BasicTrigGraph
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Largest pointer travel, in pixels, between press and release on the unit circle for the
        /// release to still count as a click rather than a drag.
        /// </summary>
        private const double CircleClickDistanceThreshold = 4;
        /// <summary>
        /// Frame timer of the running sine sweep; it is null whenever no sweep is running, and
        /// StartAnimationTimer replaces it.
        /// </summary>
        private DispatcherTimer? _animationTimer;
        /// <summary>
        /// Angle in radians reached by the sweep so far; it runs from 0 and is clamped to exactly
        /// 2π on the final frame.
        /// </summary>
        private double _animationTheta;
        /// <summary>
        /// Re-entry guard for PlaySinAnimation_Click; it is cleared only when the sweep reaches 2π.
        /// </summary>
        private bool _isAnimating;
        /// <summary>
        /// Together with the 16 ms interval below, this gives 4000 / 16 = 250 ticks for one full
        /// turn.
        /// </summary>
        private const double AnimationDurationSeconds = 4.0;
        private const double AnimationIntervalMs = 16.0;
        /// <summary>
        /// Fraction of the graph width kept to the left of the origin, for example 60 px of a 1000
        /// px graph.
        /// </summary>
        private const double GraphLeftMarginRatio = 0.06;
        /// <summary>
        /// Vertical headroom factor, so an amplitude of 1 fills 1/1.15 of the half-height.
        /// </summary>
        private const double AmplitudeMarginRatio = 1.15;
        private const double TanVisibleHeightFactor = 4.0;
        /// <summary>
        /// Bounds applied by ClampPixelsPerUnit, so extreme container sizes cannot give a
        /// degenerate or huge scale.
        /// </summary>
        private const double MinPixelsPerUnit = 10.0;
        private const double MaxPixelsPerUnit = 4000.0;
        /// <summary>
        /// Spacing for the angle line and the sin/cos/tan grid in the value panel.
        /// </summary>
        private const double PanelTopMargin = 2.0;
        private const double PanelBottomMargin = 7.0;
        private const double RowGap = 2.0;
        private const double FunctionValuesIndent = 16.0;
        private const double FunctionLabelMinWidth = 80.0;

        /// <summary>
        /// Switches user input on or off as one unit: besides the panel and button, it turns off
        /// hit testing on both planes, so clicks and panning cannot change the view during the
        /// sweep.
        /// </summary>
        private void SetControlsEnabled(bool enabled)
        {
            ControlsPanel.IsEnabled = enabled;
            PlaySinAnimationButton.IsEnabled = enabled;
            _functionPlane.IsHitTestVisible = enabled;
            _unitCirclePlane.IsHitTestVisible = enabled;
        }

        /// <summary>
        /// Starts the sine sweep: it clears both panes down to their axes, draws quarter-period
        /// guides, then waits 400 ms before the per-frame timer begins.
        /// </summary>
        private void PlaySinAnimation_Click(object sender, RoutedEventArgs e)
        {
            // A second press while a sweep runs is ignored, so two timers never drive the same
            // overlays.
            if (_isAnimating) return;

            _isAnimating = true;

            SetControlsEnabled(false);

            // The sweep always shows sine, and RebuildGraphFunction reads this selection
            // afterwards to restore the matching curve.
            _vm.SelectedFunction = TrigFunctionKind.Sin;

            _animationTheta = 0.0;

            // Only the graph's plotted function and both planes' markers are cleared; the unit
            // circle's two half-circle functions stay, so the circle remains visible during the
            // sweep.
            _functionPlane.Functions.Clear();
            _functionPlane.Markers.Clear();
            _unitCirclePlane.Markers.Clear();
            _graphOverlay.Children.Clear();
            _unitOverlay.Children.Clear();
            // The connector lives on the window-wide overlay rather than in either pane, so
            // clearing the pane overlays alone would leave it behind.
            RemoveConnectorFromWindowOverlay();

            // Both planes are refreshed after the clearing, then the dashed guides are drawn once;
            // frames remove only the animCurve-tagged curve, so these guides stay for the whole
            // sweep.
            _functionPlane.UpdateCoordinate();
            _unitCirclePlane.UpdateCoordinate();
            DrawAnimationQuarterTicks();

            // One-shot delay: the Tick handler stops this timer before starting the frame timer,
            // so it fires once.
            var pauseTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(400.0)
            };
            pauseTimer.Tick += (_, _) =>
            {
                pauseTimer.Stop();
                StartAnimationTimer();
            };

            pauseTimer.Start();
        }

        private void StartAnimationTimer()
        {
            // Stops any earlier frame timer so two timers never advance the angle together.
            _animationTimer?.Stop();

            _animationTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(AnimationIntervalMs)
            };

            // One turn divided by the tick count: 2π / (4 * 1000 / 16) = 2π / 250 ≈ 0.0251 rad per
            // tick.
            double thetaStep = 2.0 * Math.PI / (AnimationDurationSeconds * 1000 / AnimationIntervalMs);

            _animationTimer.Tick += (_, _) =>
            {
                _animationTheta += thetaStep;
                // The last step can overshoot 2π, so the angle is clamped to exactly 2π and the
                // final frame shows a whole period.
                bool completed = _animationTheta >= 2.0 * Math.PI;

                if (completed)
                    _animationTheta = 2.0 * Math.PI;

                DrawAnimationFrame(_animationTheta);

                // Ends the sweep: drops the timer, re-enables input, restores the real function
                // curve cleared at the start, and lets RecomputeLayout redraw both overlays, which
                // replaces the sweep drawings when the containers pass its 40-pixel size check.
                if (completed)
                {
                    _animationTimer?.Stop();
                    _animationTimer = null;
                    _isAnimating = false;

                    SetControlsEnabled(true);
                    RebuildGraphFunction();
                    RecomputeLayout();
                }
            };

            _animationTimer.Start();
        }

        /// <summary>
        /// Draws one frame for the swept angle: the sine curve from 0 to theta, the unit-circle
        /// radius and sector, a marker on the graph, and the connector between them.
        /// </summary>
        private void DrawAnimationFrame(double theta)
        {
            // Only the previous curve is removed, which keeps the quarter guides and the marker
            // dots from earlier frames.
            RemoveTaggedChildren(_graphOverlay, "animCurve");

            var curvePolyline = new Polyline
            {
                Stroke = Brushes.Red,
                StrokeThickness = 2.0,
                Tag = "animCurve"
            };

            // Samples about every 0.02 rad, with at least 2 segments; theta = π gives 157 segments
            // and 158 points.
            int curveSamples = Math.Max(2, (int)(theta / 0.02));
            for (int i = 0; i <= curveSamples; i++)
            {
                double x = theta * i / curveSamples;
                double y = Math.Sin(x);
                curvePolyline.Points.Add(_functionPlane.ToScreenPoint(new Point(x, y)));
            }
            _graphOverlay.Children.Add(curvePolyline);

            double cosValue = Math.Cos(theta);
            double sinValue = Math.Sin(theta);

            // The unit overlay is rebuilt from scratch each frame: axis dots, then the sector,
            // then the radius and its end point on top.
            _unitOverlay.Children.Clear();
            AddAxisRadiusDot(new Point(1, 0));
            AddAxisRadiusDot(new Point(-1, 0));
            AddAxisRadiusDot(new Point(0, 1));
            AddAxisRadiusDot(new Point(0, -1));

            DrawAnimationSector(theta);

            var unitOrigin = _unitCirclePlane.ToScreenPoint(new Point(0, 0));
            var unitPoint = _unitCirclePlane.ToScreenPoint(new Point(cosValue, sinValue));
            _unitOverlay.Children.Add(ProjectUtil.MakeLine(unitOrigin.X, unitOrigin.Y, unitPoint.X, unitPoint.Y, 2, Brushes.Red));
            _unitOverlay.Children.Add(ProjectUtil.MakeDot(unitPoint, Brushes.Red, 4));

            // This dot carries no tag, so later frames do not remove it, and the dots form a trail
            // along the curve.
            var graphMarker = _functionPlane.ToScreenPoint(new Point(theta, sinValue));
            _graphOverlay.Children.Add(ProjectUtil.MakeDot(graphMarker, Brushes.Red, 2));

            // Each pane's local screen point is translated into WindowOverlay coordinates, so one
            // line can span from the circle pane to the graph pane.
            var connectorStart = _unitCirclePlane.TranslatePoint(unitPoint, WindowOverlay);
            var connectorEnd = _functionPlane.TranslatePoint(graphMarker, WindowOverlay);

            // The previous frame's connector is removed first, so at most one connector is
            // visible.
            RemoveConnectorFromWindowOverlay();
            WindowOverlay.Children.Add(new Line
            {
                X1 = connectorStart.X,
                Y1 = connectorStart.Y,
                X2 = connectorEnd.X,
                Y2 = connectorEnd.Y,
                Stroke = Brushes.Black,
                StrokeThickness = 1,
                Tag = "connector"
            });
        }

        /// <summary>
        /// Adds a dashed vertical guide at each multiple of π/2 inside the graph's visible x range.
        /// The index range is widened by one on each side and then filtered: for a visible range of
        /// -0.3 to 7.0 the indices run from -2 to 6, and only 0 to 4 (0 to 2π) pass.
        /// </summary>
        private void DrawAnimationQuarterTicks()
        {
            double visibleStart = _functionPlane.VisibleXStart;
            double visibleEnd = _functionPlane.VisibleXEnd;
            int firstIndex = (int)Math.Floor(visibleStart / (Math.PI / 2)) - 1;
            int lastIndex = (int)Math.Ceiling(visibleEnd / (Math.PI / 2)) + 1;

            for (int index = firstIndex; index <= lastIndex; index++)
            {
                double angle = index * (Math.PI / 2);
                if (angle < visibleStart || angle > visibleEnd) continue;

                var point = _functionPlane.ToScreenPoint(new Point(angle, 0.0));
                // Each guide spans the full plane height and is tagged quarterTick, so
                // RemoveTaggedChildren calls for animCurve leave it in place.
                _graphOverlay.Children.Add(new Line
                {
                    X1 = point.X,
                    Y1 = 0,
                    X2 = point.X,
                    Y2 = _functionPlane.Height,
                    Stroke = Brushes.LightGray,
                    StrokeDashArray = new DoubleCollection { 2, 3 },
                    StrokeThickness = 1,
                    Tag = "quarterTick"
                });
            }
        }

        /// <summary>
        /// Removes every child of the canvas whose Tag equals the given string; children with a
        /// null Tag compare unequal and stay.
        /// </summary>
        private static void RemoveTaggedChildren(Canvas canvas, string tag)
        {
            // Iterates backwards so that RemoveAt does not shift the children that are still to be
            // visited.
            for (int index = canvas.Children.Count - 1; index >= 0; index--)
            {
                if (canvas.Children[index] is FrameworkElement element && (string)element.Tag == tag)
                    canvas.Children.RemoveAt(index);
            }
        }

        /// <summary>
        /// Draws the filled angle wedge for the sweep at a radius of radiusFraction units (0.2 by
        /// default), from the positive x-axis to theta.
        /// </summary>
        private void DrawAnimationSector(double theta, double radiusFraction = 0.2)
        {
            // Below 1e-6 rad the arc's start and end coincide, so no wedge is drawn.
            if (theta < 1e-6) return;

            // The radius uses the X interval because RecomputeLayout sets the X and Y intervals to
            // the same value.
            double radiusCanvas = radiusFraction * _unitCirclePlane.XCanvasInterval;

            var origin = _unitCirclePlane.ToScreenPoint(new Point(0, 0));
            var start = _unitCirclePlane.ToScreenPoint(new Point(radiusFraction, 0));
            var end = _unitCirclePlane.ToScreenPoint(
                new Point(radiusFraction * Math.Cos(theta), radiusFraction * Math.Sin(theta)));

            // Two arcs join the same end points, and the large-arc flag picks the one over π; at
            // theta = 3π/2 it gives the 270° wedge rather than the 90° one.
            bool isLargeArc = theta > Math.PI;

            var figure = new PathFigure
            {
                StartPoint = origin,
                IsClosed = true
            };
            figure.Segments.Add(new LineSegment(start, true));
            figure.Segments.Add(new ArcSegment(
                end,
                new Size(radiusCanvas, radiusCanvas),
                0,
                isLargeArc,
                SweepDirection.Counterclockwise,
                true));

            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);

            // An alpha of 110 out of 255 gives a translucent red fill, so axes and lines under the
            // wedge stay visible.
            _unitOverlay.Children.Add(new Path
            {
                Data = geometry,
                Fill = new SolidColorBrush(Color.FromArgb(110, 255, 0, 0)),
                Stroke = Brushes.Red,
                StrokeThickness = 1
            });
        }

        /// <summary>
        /// Inserts a fraction control into the math editor segment that has focus. The segment's
        /// Tag must hold its owning MathBox; otherwise nothing happens.
        /// </summary>
        private void InsertAngleFraction_Click(object sender, RoutedEventArgs e)
        {
            if (MathEditorState.FocusedSegment is { } segment &&
                segment.Tag is MathBox editor)
            {
                editor.InsertControlAt(segment, new FractionControl());
            }
        }

        /// <summary>
        /// Same routing as the fraction button, but it inserts the π character as text at the
        /// focused segment.
        /// </summary>
        private void InsertAnglePi_Click(object sender, RoutedEventArgs e)
        {
            if (MathEditorState.FocusedSegment is { } segment &&
                segment.Tag is MathBox editor)
            {
                editor.InsertTextAt(segment, "π");
            }
        }

        /// <summary>
        /// Enter applies the typed angle; the key is marked handled so the editor does not also
        /// process it.
        /// </summary>
        private void AngleBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
                return;

            e.Handled = true;
            ApplyAngleInput();
        }

        /// <summary>
        /// Converts the editor's content to an expression string, parses it into a number, and
        /// passes it to the view model, reading it as degrees or radians according to the current
        /// input mode.
        /// </summary>
        private void ApplyAngleInput()
        {
            try
            {
                string inputText = AngleBox.ToExpression();
                INumberSystem angleValue =
                    NumberExpressionParser.Parse(inputText);
                // The view model raises its own events from here, which redraw the overlays and
                // the panel.
                _vm.SelectAngleFromValue(
                    angleValue,
                    _vm.IsDegreeAngleInput);
                // The box is cleared and refocused only after success, so failed input stays in
                // place for correction.
                AngleBox.Clear();
                AngleBox.FocusFirst();
            }
            catch (MathInputException ex)
            {
                // The three handlers differ only in the dialog title; the general Exception
                // handler comes last so the two specific types reach their own titles first.
                MessageBox.Show(
                    ex.Message,
                    "입력 오류",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
            catch (FormatException ex)
            {
                MessageBox.Show(
                    ex.Message,
                    "수식 오류",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    ex.Message,
                    "각도 계산 오류",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Shows an informational message box only; it does not call the bitmap rendering or saving
        /// helpers below.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(
                    "회원 전용 기능입니다.",
                    "기능 제한",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
        }

        /// <summary>
        /// Renders the element into a bitmap with a white margin on each side, scaled for
        /// resolution. A 600×400 element with a margin of 10 and a scale of 2 gives (600 + 20) * 2
        /// = 1240 by 840 pixels.
        /// </summary>
        private static RenderTargetBitmap RenderVisualToBitmap(
        FrameworkElement element,
        double scale = 2.0,
        double marginPx = 10)
        {
            // Forces a layout pass so ActualWidth and ActualHeight reflect the current size before
            // they are measured.
            element.UpdateLayout();

            int totalWidth = (int)Math.Ceiling((element.ActualWidth + marginPx * 2) * scale);
            int totalHeight = (int)Math.Ceiling((element.ActualHeight + marginPx * 2) * scale);

            // Guards against a non-positive pixel size before any bitmap is created.
            if (totalWidth <= 0 || totalHeight <= 0)
                throw new InvalidOperationException("캡처할 영역의 크기가 유효하지 않습니다.");

            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                // Drawing happens in device-independent units, so the white background is
                // totalWidth / scale wide, which covers the whole bitmap at the raised DPI.
                dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, totalWidth / scale, totalHeight / scale));
                // With Stretch.None the element is painted at its natural size, offset by the
                // margin, rather than being stretched to fill the rectangle.
                var visualBrush = new VisualBrush(element) { Stretch = Stretch.None };
                dc.DrawRectangle(
                    visualBrush,
                    null,
                    new Rect(marginPx, marginPx, element.ActualWidth, element.ActualHeight));
            }

            // A DPI of 96 * scale makes the larger pixel grid map back to the element's unscaled
            // size, which is what keeps the drawing above at full resolution.
            var bitmap = new RenderTargetBitmap(
                totalWidth,
                totalHeight,
                96.0 * scale,
                96.0 * scale,
                PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }

        /// <summary>
        /// Writes the bitmap to disk: a filterIndex of 2 chooses JPEG at quality 95, and any other
        /// value chooses PNG.
        /// </summary>
        private static void SaveBitmapToFile(BitmapSource bitmap, string filePath, int filterIndex)
        {
            // JPEG stores no alpha channel, so transparent areas are composited onto white first.
            if (filterIndex == 2)
                bitmap = FlattenOntoWhiteBackground(bitmap);

            BitmapEncoder encoder = filterIndex == 2
                ? new JpegBitmapEncoder { QualityLevel = 95 }
                : new PngBitmapEncoder();

            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            // FileMode.Create overwrites an existing file at the path.
            using var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            encoder.Save(stream);
        }

        /// <summary>
        /// Composites the source over opaque white and returns a new bitmap with the same pixel
        /// size and DPI.
        /// </summary>
        private static BitmapSource FlattenOntoWhiteBackground(BitmapSource source)
        {
            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                // Width/Height are device-independent units at the source DPI, which the target bitmap keeps.
                dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, source.Width, source.Height));
                dc.DrawImage(source, new Rect(0, 0, source.Width, source.Height));
            }

            // Copying the pixel size and DPI keeps the result pixel-for-pixel aligned with the
            // source.
            var bitmap = new RenderTargetBitmap(
                source.PixelWidth,
                source.PixelHeight,
                source.DpiX,
                source.DpiY,
                PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }

        /// <summary>
        /// Single view model for the window; it is also the DataContext, and its events drive every
        /// redraw below.
        /// </summary>
        private readonly TrigGraphViewModel _vm = new();
        /// <summary>
        /// Planes and overlays are created in the constructor; the rest of the class uses them
        /// without null checks.
        /// </summary>
        private CoordinatePlane? _unitCirclePlane;
        private CoordinatePlane? _functionPlane;
        private Canvas? _unitOverlay;
        private Canvas? _graphOverlay;
        /// <summary>
        /// Builds both panes, subscribes to pointer and view-model events, and performs an initial
        /// draw.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Set before any event wiring so bindings see the view model from the start.
            DataContext = _vm;

            // Initial 400×400 size with the origin at the centre; RecomputeLayout replaces these
            // once the containers have real sizes.
            const double paneUnit = 400.0;
            _unitCirclePlane = new CoordinatePlane(paneUnit,paneUnit,new Point(200,200),false,false,1.0) { HorizontalAlignment = HorizontalAlignment.Left,VerticalAlignment = VerticalAlignment.Top };
            _unitCirclePlane.HideGuideLine();
            // The overlay is transparent and not hit-testable, so clicks pass through to the plane
            // beneath it; it is added after the plane so it draws on top.
            _unitOverlay = new Canvas { IsHitTestVisible = false,Background = Brushes.Transparent,HorizontalAlignment = HorizontalAlignment.Left,VerticalAlignment = VerticalAlignment.Top };
            UnitCircleContainer.Children.Add(_unitCirclePlane);
            UnitCircleContainer.Children.Add(_unitOverlay);

            // The circle is plotted as two functions, y = sqrt(1 - x²) and its negative, over x
            // from -1 to 1.
            FunctionData upperHalf = new("sqrt(1-x^2)", -1.0, 1.0, FunctionSamplingMode.AdaptiveZoom, 1.0);
            FunctionData lowerHalf = new("-sqrt(1-x^2)", -1.0, 1.0, FunctionSamplingMode.AdaptiveZoom, 1.0);
            _unitCirclePlane.Functions.Add(new PlottedFunction(upperHalf, Brushes.Black, 1.5));
            _unitCirclePlane.Functions.Add(new PlottedFunction(lowerHalf, Brushes.Black, 1.5));

            const double paneWidth = 1200.0;
            const double paneHeight = 400.0;

            // The graph plane clips to its bounds, so curves panned past the edges do not draw
            // outside the pane.
            _functionPlane = new CoordinatePlane(
                paneWidth,
                paneHeight,
                new Point(50, 200),
                false,
                false,
                1.0)
            { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, ClipToBounds = true };
            // This overlay also clips, so tick lines and labels beyond the pane are hidden.
            _graphOverlay = new Canvas
            {
                IsHitTestVisible = false,
                Background = Brushes.Transparent,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                ClipToBounds = true
            };
            GraphContainer.Children.Add(_functionPlane);
            GraphContainer.Children.Add(_graphOverlay);
            SetupHorizontalPan(_functionPlane);

            // A click on the graph selects an angle by its x coordinate only; a click on the
            // circle passes both coordinates.
            _functionPlane.PointClicked +=
                (_, mathPoint) => _vm.SelectFromGraphClick(mathPoint.X);
            _unitCirclePlane.PointClicked +=
                (_, mathPoint) => _vm.SelectFromCircleClick(mathPoint.X, mathPoint.Y);
            // Clicks select an angle instead of leaving plane markers.
            _functionPlane.Options.AddMarkerOnClick = false;
            _unitCirclePlane.Options.AddMarkerOnClick = false;

            // A circle click can reach SelectFromCircleClick both through PointClicked and through
            // this press/release pair; the release path uses the window's own drag threshold.
            _unitCirclePlane.MouseLeftButtonDown +=
                (_, e) => _circleMouseDownPosition = e.GetPosition(_unitCirclePlane);
            _unitCirclePlane.MouseLeftButtonUp +=
            (_, e) =>
            {
                Point currentPosition = e.GetPosition(_unitCirclePlane);
                // For example, a 3 px move between press and release still selects an angle, while
                // a 5 px move is treated as a drag and ignored.
                if ((currentPosition - _circleMouseDownPosition).Length > CircleClickDistanceThreshold)
                    return;
                Point mathCandidate = _unitCirclePlane.ToMathPoint(currentPosition);
                _vm.SelectFromCircleClick(mathCandidate.X, mathCandidate.Y);
            };

            // Draws the initial curve and panel; the overlays are drawn by RecomputeLayout.
            RebuildGraphFunction();
            UpdateTrigValuesPanel();

            // A function change also recomputes the layout, because tangent uses half the scale of
            // sine and cosine.
            _vm.FunctionChanged += (_, _) =>
            {
                RebuildGraphFunction();
                RecomputeLayout();
            };
            // A selection change keeps the scale and only redraws both overlays and the value
            // panel.
            _vm.SelectionChanged += (_, _) =>
            {
                RedrawUnitCircleOverlay();
                RedrawGraphOverlay();
                UpdateTrigValuesPanel();
            };
            // Whenever the graph's coordinates change, the visible range is copied to the view
            // model and both overlays are redrawn, so the connector follows the graph.
            _functionPlane.CoordinateChanged += (_, _) =>
            {
                _vm.VisibleXStart = _functionPlane.VisibleXStart;
                _vm.VisibleXEnd = _functionPlane.VisibleXEnd;
                _vm.NotifyVisibleRangeChanged();
                RedrawGraphOverlay();
                RedrawUnitCircleOverlay();
            };

            // Before the first layout pass ActualWidth is zero, so this call returns early at the
            // 40-pixel check; the Loaded and ContentRendered handlers repeat it once sizes exist.
            RecomputeLayout();

            Loaded += (_, _) => RecomputeLayout();
            ContentRendered += (_, _) => RecomputeLayout();
            ProjectUtil.RestrictToNumericInput(AngleBox);
        }

        /// <summary>
        /// Any size change of a plane container refits both panes.
        /// </summary>
        private void OnPlaneContainerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RecomputeLayout();
        }

        /// <summary>
        /// Limits a scale to the range 10 to 4000 pixels per unit; 5 becomes 10 and 5000 becomes
        /// 4000.
        /// </summary>
        private static double ClampPixelsPerUnit(double value)
        {
            return Math.Max(MinPixelsPerUnit, Math.Min(MaxPixelsPerUnit, value));
        }

        /// <summary>
        /// Fits both panes to their containers with one shared scale, places both origins, pushes
        /// the visible x range to the view model, and redraws both overlays.
        /// </summary>
        private void RecomputeLayout()
        {
            double unitWidth  = UnitCircleContainer.ActualWidth;
            double unitHeight = UnitCircleContainer.ActualHeight;
            double graphWidth = GraphContainer.ActualWidth;
            double graphHeight = GraphContainer.ActualHeight;

            // Containers below 40 px in either dimension leave the layout unchanged, which also
            // covers the zero sizes seen before the first layout pass.
            if (unitWidth  < 40 || unitHeight < 40 ||
                graphWidth < 40 || graphHeight < 40) return;

            _functionPlane.Width = graphWidth;
            _functionPlane.Height = graphHeight;
            _graphOverlay.Width = graphWidth;
            _graphOverlay.Height = graphHeight;

            double minimumLeftMargin = graphWidth * GraphLeftMarginRatio;
            const double VisibleSpan = 2.0 * Math.PI * 1.08;

            // The scale fits one period plus 8% into the width left of the margin, and the full
            // amplitude with 15% headroom into half the height. For a 1000×600 graph, the margin
            // is 60, widthScale = 940/6.786 ≈ 138.5 and heightScale = 600/2/1.15 ≈ 260.9, so
            // 138.5 px per unit is used. Tan halves this to ≈ 69.3.
            double widthScale = (graphWidth - minimumLeftMargin) / VisibleSpan;
            double heightScale = graphHeight / 2.0 / AmplitudeMarginRatio;
            double fittedScale = Math.Min(widthScale, heightScale)
                * (_vm.SelectedFunction == TrigFunctionKind.Tan ? 0.5 : 1.0);
            // Tangent's halved scale stays within the clamp as well: a 0.5 result from a tiny pane
            // would become 10.
            double unitPixelsPerUnit = ClampPixelsPerUnit(fittedScale);

            // Equal X and Y intervals keep the aspect ratio, so the circle stays round and the
            // unit length matches across panes.
            _functionPlane.XCanvasInterval = unitPixelsPerUnit;
            _functionPlane.YCanvasInterval = unitPixelsPerUnit;
            // The origin is placed at the left margin and at mid-height, so each layout also
            // resets any horizontal pan.
            _functionPlane.Origin =
                new Point(minimumLeftMargin, graphHeight / 2.0);
            _functionPlane.UpdateCoordinate();

            _unitCirclePlane.Width = unitWidth;
            _unitCirclePlane.Height = unitHeight;
            _unitOverlay.Width = unitWidth;
            _unitOverlay.Height = unitHeight;

            // The circle uses the graph's scale, so a radius of 1 on the circle has the same pixel
            // length as an amplitude of 1 on the graph; at 138.5 px per unit the circle's radius
            // is 138.5 px.
            _unitCirclePlane.XCanvasInterval = unitPixelsPerUnit;
            _unitCirclePlane.YCanvasInterval = unitPixelsPerUnit;
            _unitCirclePlane.Origin = new Point(unitWidth / 2.0, unitHeight / 2.0);
            _unitCirclePlane.UpdateCoordinate();

            // The view model's visible range is refreshed after UpdateCoordinate, so it reflects
            // the new origin and scale.
            _vm.VisibleXStart = _functionPlane.VisibleXStart;
            _vm.VisibleXEnd = _functionPlane.VisibleXEnd;
            _vm.NotifyVisibleRangeChanged();

            RedrawUnitCircleOverlay();
            RedrawGraphOverlay();
        }

        /// <summary>
        /// Pan state shared by the graph's mouse handlers: the last applied pointer position and
        /// whether the left button went down on the plane.
        /// </summary>
        private Point _panLastPosition;
        private bool _isPanning;
        /// <summary>
        /// Press position on the unit circle, compared on release with the click threshold.
        /// </summary>
        private Point _circleMouseDownPosition;

        /// <summary>
        /// Lets the left button drag the plane horizontally; vertical pointer movement is ignored.
        /// </summary>
        private void SetupHorizontalPan(CoordinatePlane plane)
        {
            plane.MouseLeftButtonDown += (_, e) =>
            {
                _panLastPosition = e.GetPosition(plane);
                _isPanning       = true;
            };
            plane.MouseLeftButtonUp += (_, _) =>
                _isPanning = false;
            plane.MouseMove += (_, e) =>
            {
                if (!_isPanning || e.LeftButton !=
                    MouseButtonState.Pressed)
                    return;
                Point current = e.GetPosition(plane);
                double dX     = current.X - _panLastPosition.X;
                // Moves under 1 px are skipped without updating the last position, so slow
                // sub-pixel movement adds up until it reaches a full pixel.
                if (Math.Abs(dX) < 1) return;
                // The origin moves by the pointer's x delta, so the curve follows the pointer.
                plane.TranslateOrigin(new Vector(dX, 0));
                plane.UpdateCoordinate();
                _vm.VisibleXStart = plane.VisibleXStart;
                _vm.VisibleXEnd   = plane.VisibleXEnd;
                _vm.NotifyVisibleRangeChanged();
                RedrawGraphOverlay();
                // The reference point advances only after a shift is applied, so each pixel of
                // drag is applied exactly once.
                _panLastPosition = current;
            };
        }

        /// <summary>
        /// Replaces the graph's single plotted function with one built from the view model's
        /// function name followed by "(x)", drawn in red.
        /// </summary>
        private void RebuildGraphFunction()
        {
            _functionPlane.Functions.Clear();
            // This overload takes no domain, unlike the circle halves, which are given -1 to 1.
            FunctionData fd = new(
                _vm.FunctionName + "(x)",
                FunctionSamplingMode.AdaptiveZoom,
                1.0);
            _functionPlane.Functions.Add(
                new PlottedFunction(fd,
                    Brushes.Red, 2.0));
        }

        /// <summary>
        /// Redraws the unit-circle overlay from scratch: the connector is removed, then the sector,
        /// axis dots and, for a valid selection, the triangle for the chosen function.
        /// </summary>
        private void RedrawUnitCircleOverlay()
        {
            _unitOverlay.Children.Clear();

            // The connector is removed here even when no new one is drawn below, so a stale line
            // never remains.
            RemoveConnectorFromWindowOverlay();

            // The sector is added first so that the triangle lines drawn later appear above it.
            AddAngleSector();

            AddAxisRadiusDot(new Point(1, 0));
            AddAxisRadiusDot(new Point(-1, 0));
            AddAxisRadiusDot(new Point(0, 1));
            AddAxisRadiusDot(new Point(0, -1));

            // Without a selection or with an invalid result, only the axis dots remain.
            if (!_vm.HasSelection ||
                !_vm.CurrentTrig.IsValid) return;
            // Tangent uses a different triangle on the lines x = ±1, so it skips the sin/cos
            // triangle entirely.
            if (_vm.SelectedFunction == TrigFunctionKind.Tan)
            {
                DrawTanTriangle();

                return;
            }

            double cos = _vm.CurrentTrig.Cos;
            double sin = _vm.CurrentTrig.Sin;

            // The triangle joins the origin, the foot (cos, 0) on the x-axis and the point (cos,
            // sin) on the circle.
            Point originScreen = _unitCirclePlane.ToScreenPoint(new Point(0, 0));
            Point footScreen = _unitCirclePlane.ToScreenPoint(new Point(cos, 0));
            Point endScreen = _unitCirclePlane.ToScreenPoint(new Point(cos, sin));

            const double strokeThick = 3;

            // The leg of the selected function is red: the horizontal leg for cosine, the vertical
            // leg otherwise; the hypotenuse is always blue.
            bool cosIsHighlighted = _vm.SelectedFunction == TrigFunctionKind.Cos;

            Brush cosSegmentColor = cosIsHighlighted
                ? Brushes.Red
                : Brushes.Black;

            Brush sinSegmentColor = cosIsHighlighted
                ? Brushes.Black
                : Brushes.Red;

            Brush hypotenuseColor = Brushes.Blue;

            _unitOverlay.Children.Add(new Line
            {
                X1 = originScreen.X,
                Y1 = originScreen.Y,
                X2 = endScreen.X,
                Y2 = endScreen.Y,
                Stroke = hypotenuseColor,
                StrokeThickness = strokeThick
            });
            _unitOverlay.Children.Add(new Line
            {
                X1 = originScreen.X,
                Y1 = originScreen.Y,
                X2 = footScreen.X,
                Y2 = footScreen.Y,
                Stroke = cosSegmentColor,
                StrokeThickness = strokeThick
            });
            _unitOverlay.Children.Add(new Line
            {
                X1 = footScreen.X,
                Y1 = footScreen.Y,
                X2 = endScreen.X,
                Y2 = endScreen.Y,
                Stroke = sinSegmentColor,
                StrokeThickness = strokeThick
            });

            // The cos and sin signs tell the mark which way to turn, so it sits inside the
            // triangle.
            AddRightAngleMark(footScreen, cos, sin);

            _unitOverlay.Children.Add(
                ProjectUtil.MakeDot(endScreen, Brushes.Black, 4));

            if (_vm.SelectedFunction == TrigFunctionKind.Sin)
            {
                FrameworkElement sinLabel = LaTexRenderer.Render(
                    "\\mathrm{sin}\\," + AngleLaTeX(),
                    fontSize: 18);

                // The label sits beside the middle of the vertical leg, to its right when cos ≥ 0;
                // the triangle lies to the left of that leg then, so the label stays outside it.
                Point legAnchor = new Point(footScreen.X, (footScreen.Y + endScreen.Y) / 2.0);
                bool cosNonNegative = cos >= 0;
                AddLegLabelHorizontal(legAnchor, sinLabel, cosNonNegative);
            }
            else if (_vm.SelectedFunction == TrigFunctionKind.Cos)
            {
                FrameworkElement cosLabel = LaTexRenderer.Render(
                    "\\mathrm{cos}\\," + AngleLaTeX(),
                    fontSize: 18);

                // The label sits centred on the horizontal leg and goes below it when
                // NormalizeDegree returns at most 180; for angles from 0° to 180° the triangle
                // lies on or above the axis, so the label stays outside it.
                Point legAnchor = new Point((originScreen.X + footScreen.X) / 2.0, originScreen.Y);
                double degree = ProjectUtil.NormalizeDegree(_vm.SelectedRadian);
                bool sinNonNegative = degree <= 180.0;
                AddLegLabelVertical(legAnchor, cosLabel, sinNonNegative);
            }

            if (_vm.SelectedFunction == TrigFunctionKind.Sin)
            {
                // C# % keeps the dividend's sign, so a negative result is shifted up by 2π: -π/2
                // becomes 3π/2.
                double normalized = _vm.SelectedRadian % (2.0 * Math.PI);
                if (normalized < 0) normalized += 2.0 * Math.PI;
                // The connector is drawn only in sine mode, and it is skipped when the angle is
                // within 1e-6 of π.
                bool atPi = Math.Abs(normalized - Math.PI) < 1e-6;
                if (!atPi)
                    DrawCrossPlaneConnector(endScreen);
            }
        }

        /// <summary>
        /// Redraws the graph overlay: blue angle ticks with π-multiple labels over the visible
        /// range, then, for a valid selection, a red segment from the axis to the curve point with
        /// its coordinate label.
        /// </summary>
        private void RedrawGraphOverlay()
        {
            _graphOverlay.Children.Clear();

            // Tangent gets ticks every π/4 labelled in quarters; sine and cosine get ticks every
            // π/2 labelled in halves.
            double spacing = _vm.SelectedFunction == TrigFunctionKind.Tan
                ? Math.PI / 4 : Math.PI / 2;
            int tickDenominator = _vm.SelectedFunction == TrigFunctionKind.Tan ? 4 : 2;

            double visibilityStart = _functionPlane.VisibleXStart;
            double visibilityEnd = _functionPlane.VisibleXEnd;
            // The same widening by one index on each side as the quarter guides, followed by a
            // filter against the visible range.
            int firstIndex =
                (int)Math.Floor(visibilityStart / spacing) - 1;
            int lastIndex =
                (int)Math.Ceiling(visibilityEnd / spacing) + 1;

            for (int i = firstIndex; i <= lastIndex; i++)
            {
                double angle = i * spacing;

                if (angle < visibilityStart || angle > visibilityEnd)
                    continue;
                Point tickP = _functionPlane.ToScreenPoint(new Point(angle, 0));
                _graphOverlay.Children.Add(ProjectUtil.MakeLine(tickP.X, 0, tickP.X, _functionPlane.Height, 1, Brushes.Blue));
                // The label's coefficient is the tick index over the denominator, for example
                // index 3 in tangent mode gives 3/4 of π.
                Canvas labelCanvas = Pi.ToCanvas(
                    new Rational(i, tickDenominator), fontSize: 18);
                labelCanvas.Measure(new Size(double.PositiveInfinity,
                    double.PositiveInfinity));
                // The label is centred on the tick, shifted 10 px right, and raised by its own
                // height plus 6 px, so it sits above the x-axis.
                Canvas.SetLeft(labelCanvas, tickP.X
                    - labelCanvas.DesiredSize.Width / 2.0 + 10);
                Canvas.SetTop(labelCanvas, tickP.Y
                    - labelCanvas.DesiredSize.Height - 6);
                _graphOverlay.Children.Add(labelCanvas);
            }

            // The ticks are drawn even without a selection; only the marker needs one.
            if (!_vm.HasSelection || !_vm.CurrentTrig.IsValid) return;

            double yValue = _vm.SelectedFunction switch
            {
                TrigFunctionKind.Sin => _vm.CurrentTrig.Sin,
                TrigFunctionKind.Cos => _vm.CurrentTrig.Cos,
                _ => _vm.CurrentTrig.Tan
            };
            // A non-finite value, such as an undefined tangent, leaves the ticks but draws no
            // marker or label.
            if (double.IsNaN(yValue) ||
                double.IsInfinity(yValue)) return;

            double xValue = _vm.SelectedRadian;
            Point dot = _functionPlane.ToScreenPoint(new Point(xValue, yValue));
            Point foot = _functionPlane.ToScreenPoint(new Point(xValue, 0));
            // A red vertical segment from the axis up or down to the curve point, with a black dot
            // at the point.
            _graphOverlay.Children.Add(ProjectUtil.MakeLine(dot.X,dot.Y,foot.X,foot.Y,3,Brushes.Red));
            _graphOverlay.Children.Add(ProjectUtil.MakeDot(dot,Brushes.Black,4));
            FrameworkElement label = BuildCoordinateLabel();
            label.Measure(new Size(double.PositiveInfinity,
                double.PositiveInfinity));
            // The label is placed to the upper right of the dot, 8 px right and 4 px above.
            Canvas.SetLeft(label, dot.X + 8);
            Canvas.SetTop(label, dot.Y - label.DesiredSize.Height - 4);
            _graphOverlay.Children.Add(label);
        }

        /// <summary>
        /// Draws the connector from the circle point to the matching point on the graph, choosing
        /// the y value by the selected function.
        /// </summary>
        private void DrawCrossPlaneConnector(Point circlePointLocal)
        {
            double yValue = _vm.SelectedFunction switch
            {
                TrigFunctionKind.Sin => _vm.CurrentTrig.Sin,
                TrigFunctionKind.Cos => _vm.CurrentTrig.Cos,
                _ => _vm.CurrentTrig.Tan
            };
            // Without a finite value there is no graph point to connect to.
            if (double.IsNaN(yValue) || double.IsInfinity(yValue)) return;

            double xValue = _vm.SelectedRadian;
            Point graphPointScreen = _functionPlane
                .ToScreenPoint(new Point(xValue, yValue));

            // 그래프 좌표계 바깥 픽셀 위치면 연결선을 그리지 않음
            if (xValue < _functionPlane.VisibleXStart ||
                xValue > _functionPlane.VisibleXEnd) return;

            // Both ends are translated into WindowOverlay coordinates, because the two points
            // belong to different panes.
            Point fromCanvas = _unitCirclePlane.TranslatePoint(circlePointLocal, WindowOverlay);
            Point toCanvas = _functionPlane.TranslatePoint(graphPointScreen, WindowOverlay);

            var connector = new Line
            {
                X1 = fromCanvas.X,
                Y1 = fromCanvas.Y,
                X2 = toCanvas.X,
                Y2 = toCanvas.Y,
                Stroke = Brushes.Black,
                StrokeThickness = 1,
                Tag = "connector"
            };
            WindowOverlay.Children.Add(connector);
        }

        /// <summary>
        /// Removes every child of the window overlay tagged connector, iterating backwards so that
        /// removal does not skip elements.
        /// </summary>
        private void RemoveConnectorFromWindowOverlay()
        {
            for (int i = WindowOverlay.Children.Count - 1;
                i >= 0; i--)
            {
                if (WindowOverlay.Children[i] is
                    FrameworkElement element &&
                    (string)element.Tag == "connector")
                {
                    WindowOverlay.Children.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Adds a black dot at a point of the unit circle given in math coordinates; it is used for
        /// the four axis crossings.
        /// </summary>
        private void AddAxisRadiusDot(Point mathPoint)
        {
            Point screenPoint = _unitCirclePlane.ToScreenPoint(mathPoint);
            _unitOverlay.Children.Add(
                ProjectUtil.MakeDot(
                    screenPoint,
                    Brushes.Black,
                    4));
        }
        /// <summary>
        /// Builds a LaTeX pair of the form (angle, value) for the graph marker, using the same
        /// angle text as the value panel.
        /// </summary>
        private FrameworkElement BuildCoordinateLabel()
        {
            string latex = @"\left(" + AngleLaTeX() + @",\;" + SelectedFunctionValueLaTeX() + @"\right)";
            return LaTexRenderer.Render(latex, fontSize: 18);
        }

        /// <summary>
        /// Returns the selected function's value as LaTeX: the exact form when the view model has
        /// one, otherwise a decimal.
        /// </summary>
        private string SelectedFunctionValueLaTeX()
        {
            if (_vm.CurrentTrig.IsExact)

            {
                // A NotSupportedException from the exact getter or ToLaTeX is swallowed, so the
                // code falls through to the decimal text.
                try
                {
                    INumberSystem value = _vm.SelectedFunction switch
                    {
                        TrigFunctionKind.Sin => _vm.CurrentTrig.SinExact,
                        TrigFunctionKind.Cos => _vm.CurrentTrig.CosExact,
                        _ => _vm.CurrentTrig.TanExact
                    };
                    return value.ToLaTeX();
                }
                catch (NotSupportedException)
                {
                }
            }

            double approx = _vm.SelectedFunction switch
            {
                TrigFunctionKind.Sin => _vm.CurrentTrig.Sin,
                TrigFunctionKind.Cos => _vm.CurrentTrig.Cos,
                _ => _vm.CurrentTrig.Tan
            };
            // The format "0.##" gives at most two decimals and drops trailing zeros: 0.70710678
            // becomes "0.71" and 1.0 becomes "1".
            return approx.ToString("0.##", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Opens the link's URI with the system's default handler.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender,
            RequestNavigateEventArgs e)
        {
            // UseShellExecute is needed because .NET Core and later default it to false, and a URL
            // cannot be started as a process without the shell.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri)
            { UseShellExecute = true });
            e.Handled = true;
        }

        /// <summary>
        /// Draws an 8 px square corner at the foot of a leg, turned toward the inside of the
        /// triangle by the signs of the two legs.
        /// </summary>
        private void AddRightAngleMark(Point footPoint, double cos, double sin)
        {
            const double ArmLength = 8;

            // Screen y grows downward, so a positive sin points the mark up (-1). With cos = 0.5
            // and sin = 0.8 the points are (x-8, y), (x-8, y-8), (x, y-8).
            double verticalDir = sin >= 0 ? -1 : 1;
            double horizontalDir = cos >= 0 ? -1 : 1;

            var markerPolyline = new Polyline
            {
                Points = new PointCollection
                {
                    new Point(footPoint.X + horizontalDir * ArmLength, footPoint.Y),
                    new Point(footPoint.X + horizontalDir * ArmLength, footPoint.Y + verticalDir * ArmLength),
                    new Point(footPoint.X, footPoint.Y + verticalDir * ArmLength)
                },
                Stroke = Brushes.Gray,
                StrokeThickness = 1
            };
            _unitOverlay.Children.Add(markerPolyline);
        }

        /// <summary>
        /// Places plain text beside a point: 6 px to its right, or its own width plus 6 px to its
        /// left, and centred vertically on it.
        /// </summary>
        private void AddLegLabel(Point midpoint, string text, Brush color, bool offsetRight)
        {
            var label = new TextBlock
            {
                Text = text,
                FontSize = 18,
                Foreground = color,
                FontWeight = FontWeights.SemiBold
            };
            label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            double horizontalOffset = offsetRight ? 6 : -label.DesiredSize.Width - 6;
            Canvas.SetLeft(label, midpoint.X + horizontalOffset);
            Canvas.SetTop(label, midpoint.Y - label.DesiredSize.Height / 2.0);
            _unitOverlay.Children.Add(label);
        }

        /// <summary>
        /// Same placement as AddLegLabel, but for an already rendered element, which is measured
        /// first so its size is known.
        /// </summary>
        private void AddLegLabelHorizontal(Point anchor, FrameworkElement label, bool toRight)
        {
            label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            double horizontalOffset = toRight ? 6 : -label.DesiredSize.Width - 6;
            Canvas.SetLeft(label, anchor.X + horizontalOffset);
            Canvas.SetTop(label, anchor.Y - label.DesiredSize.Height / 2.0);
            _unitOverlay.Children.Add(label);
        }

        /// <summary>
        /// Centres the element horizontally on the anchor and puts it 6 px below, or its own height
        /// plus 6 px above.
        /// </summary>
        private void AddLegLabelVertical(Point anchor, FrameworkElement label, bool below)
        {
            label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            double verticalOffset = below ? 6 : -label.DesiredSize.Height - 6;
            Canvas.SetLeft(label, anchor.X - label.DesiredSize.Width / 2.0);
            Canvas.SetTop(label, anchor.Y + verticalOffset);
            _unitOverlay.Children.Add(label);
        }

        /// <summary>
        /// Draws the filled wedge for the selected angle, reduced to the range [0, 2π), at a radius
        /// of radiusFraction units.
        /// </summary>
        private void AddAngleSector(double radiusFraction = 0.2)
        {
            if (!_vm.HasSelection) return;

            // C# % keeps the dividend's sign, so a negative angle is shifted up by 2π first.
            double normalized = _vm.SelectedRadian % (2.0 * Math.PI);
            if (normalized < 0)
                normalized += 2.0 * Math.PI;

            // An angle of 0, or any whole multiple of 2π, shows no wedge.
            if (normalized < 1e-9) return;

            Point origin = _unitCirclePlane.ToScreenPoint(
                new Point(0, 0));
            Point start = _unitCirclePlane.ToScreenPoint(
                new Point(radiusFraction, 0));
            Point end = _unitCirclePlane.ToScreenPoint(
                new Point(radiusFraction * Math.Cos(normalized),
                          radiusFraction * Math.Sin(normalized)));

            // Over π the arc needs the large-arc flag, because otherwise the shorter arc between
            // the two end points would be drawn.
            bool isLargeArc = normalized > Math.PI;

            var sectorFigure = new PathFigure
            {
                StartPoint = origin,
                IsClosed = true
            };
            sectorFigure.Segments.Add(
                new LineSegment(start, true));
            sectorFigure.Segments.Add(
                new ArcSegment(
                    end,
                    new Size(radiusFraction * _unitCirclePlane.XCanvasInterval, radiusFraction * _unitCirclePlane.XCanvasInterval),
                    0.0,
                    isLargeArc,
                    SweepDirection.Counterclockwise,
                    true));

            var geometry = new PathGeometry();
            geometry.Figures.Add(sectorFigure);

            _unitOverlay.Children.Add(
                new Path
                {
                    Data = geometry,
                    Fill = new SolidColorBrush(
                        Color.FromArgb(110, 255, 0, 0)),
                    Stroke = Brushes.Red,
                    StrokeThickness = 1
                });
        }

        /// <summary>
        /// Draws the tangent triangle on the line x = 1, or x = -1 when cos &lt; 0: the foot is
        /// (±1, 0) and the vertex is (±1, ±tan). Both choices put the vertex on the angle's
        /// terminal ray.
        /// </summary>
        private void DrawTanTriangle()
        {
            double cos = _vm.CurrentTrig.Cos;
            double tan = _vm.CurrentTrig.Tan;
            // An undefined or infinite tangent gives no vertex, so nothing is drawn.
            if (double.IsNaN(tan) || double.IsInfinity(tan)) return;

            double xSigned = cos >= 0 ? 1.0 : -1.0;
            // Example: at 3π/4, tan = -1 and cos < 0, so xSigned = -1 and ySigned = 1; the vertex
            // (-1, 1) lies on the 135° ray.
            double ySigned = tan * xSigned;

            Point origin = _unitCirclePlane.ToScreenPoint(new Point(0, 0));
            Point foot = _unitCirclePlane.ToScreenPoint(new Point(xSigned, 0));
            Point topVertex = _unitCirclePlane.ToScreenPoint(new Point(xSigned, ySigned));

            const double Thickness = 2;

            // The hypotenuse runs along the terminal ray, the black leg has length 1, and the red
            // leg has length |tan|.
            _unitOverlay.Children.Add(new Line
            {
                X1 = origin.X,
                Y1 = origin.Y,
                X2 = topVertex.X,
                Y2 = topVertex.Y,
                Stroke = Brushes.OrangeRed,
                StrokeThickness = Thickness
            });
            _unitOverlay.Children.Add(new Line
            {
                X1 = origin.X,
                Y1 = origin.Y,
                X2 = foot.X,
                Y2 = foot.Y,
                Stroke = Brushes.Black,
                StrokeThickness = Thickness
            });
            _unitOverlay.Children.Add(new Line
            {
                X1 = foot.X,
                Y1 = foot.Y,
                X2 = topVertex.X,
                Y2 = topVertex.Y,
                Stroke = Brushes.Red,
                StrokeThickness = Thickness
            });

            // The signed legs are passed as cos and sin, so the right-angle mark turns toward the
            // inside of this triangle too.
            AddRightAngleMark(foot, xSigned, ySigned);
            _unitOverlay.Children.Add(
                ProjectUtil.MakeDot(topVertex,
                    Brushes.Black, 4));

            // The label shows the tangent with its exact value when one is available.
            FrameworkElement tanLabel = BuildTrigEquation(
                "tan",
                _vm.CurrentTrig.IsExact,
                () => _vm.CurrentTrig.TanExact,
                _vm.CurrentTrig.Tan,
                margin: new Thickness(0));
            // The label sits beside the middle of the red leg, on the side away from the origin.
            Point tanLegAnchor = new Point(foot.X, (foot.Y + topVertex.Y) / 2.0);
            AddLegLabelHorizontal(tanLegAnchor, tanLabel, toRight: xSigned >= 0);

            // The connector is drawn only after the non-finite check above.
            DrawTanCrossPlaneConnector(topVertex);
        }

        /// <summary>
        /// Connects the tangent vertex on the circle pane to (angle, tan) on the graph; it has no
        /// check for a non-finite tangent of its own.
        /// </summary>
        private void DrawTanCrossPlaneConnector(Point tanPointLocal)
        {
            double tan = _vm.CurrentTrig.Tan;
            double xValue = _vm.SelectedRadian;
            // Angles outside the graph's visible range get no connector.
            if (xValue < _functionPlane.VisibleXStart ||
                xValue > _functionPlane.VisibleXEnd) return;

            Point graphPointScreen = _functionPlane
                .ToScreenPoint(new Point(xValue, tan));
            Point fromCanvas = _unitCirclePlane
                .TranslatePoint(tanPointLocal, WindowOverlay);
            Point toCanvas = _functionPlane
                .TranslatePoint(graphPointScreen, WindowOverlay);

            var connector = new Line
            {
                X1 = fromCanvas.X,
                Y1 = fromCanvas.Y,
                X2 = toCanvas.X,
                Y2 = toCanvas.Y,
                Stroke = Brushes.Black,
                StrokeThickness = 1,
                Tag = "connector"
            };
            WindowOverlay.Children.Add(connector);
        }

        /// <summary>
        /// Fills the value panel with the angle line and the sin/cos/tan grid, or clears it when
        /// there is no valid selection.
        /// </summary>
        private void UpdateTrigValuesPanel()
        {
            // The second host is looked up by name; when it exists the grid goes there, otherwise
            // it is stacked under the angle line in TrigValuesHost.
            var functionValuesHost = this.FindName("TrigFunctionValuesHost") as Border;

            // Both hosts are emptied, so no values from an earlier angle remain on screen.
            if (!_vm.HasSelection || !_vm.CurrentTrig.IsValid)
            {
                TrigValuesHost.Child = null;
                if (functionValuesHost != null)
                    functionValuesHost.Child = null;
                return;
            }

            StackPanel anglePanel = BuildAnglePanel();

            if (functionValuesHost != null)
            {
                TrigValuesHost.Child = anglePanel;
                functionValuesHost.Child = BuildFunctionValuesGrid();
            }
            else
            {
                anglePanel.Children.Add(BuildFunctionValuesGrid());
                TrigValuesHost.Child = anglePanel;
            }
        }

        /// <summary>
        /// Invariant culture keeps a period as the decimal separator in LaTeX text, whatever the
        /// system locale.
        /// </summary>
        private static readonly CultureInfo TrigPanelCulture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Builds the line "θ = radians rad = degrees°", showing radians as a multiple of π when
        /// the view model has a coefficient and as a decimal with up to four places otherwise.
        /// </summary>
        private StackPanel BuildAnglePanel()
        {
            var panel = new StackPanel
            {
                Margin = new Thickness(0, PanelTopMargin, 0, PanelBottomMargin),
                HorizontalAlignment = HorizontalAlignment.Left
            };

            string radian = _vm.SelectedPiCoefficient is not null
                ? Pi.ToLaTeX(_vm.SelectedPiCoefficient)
                : DecimalLaTeX(_vm.SelectedRadian, "0.####");
            // For a radian value of 1, the degree value is 57.2957…, which DegreeLaTeX shows as
            // 57.3.
            double degree = _vm.SelectedRadian * 180.0 / Math.PI;
            panel.Children.Add(CreateTrigLaTeX(
                "\\theta = " + radian + "\\,\\mathrm{rad} = " + DegreeLaTeX(degree)));

            return panel;
        }

        /// <summary>
        /// Builds a grid with a label column (auto width, at least 80) and a value column taking
        /// the remaining width, and three equal rows for sin, cos and tan.
        /// </summary>
        private Grid BuildFunctionValuesGrid()
        {
            var grid = new Grid
            {
                Margin = new Thickness(
                    FunctionValuesIndent, 8, 8, 8),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto,
                MinWidth = FunctionLabelMinWidth
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });

            for (int i = 0; i < 3; i++)
                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = new GridLength(1, GridUnitType.Star)
                });

            // The exactness flag is read once and applies to all three rows.
            bool isExact = _vm.CurrentTrig.IsExact;
            AddTrigRow(grid, 0, "sin", isExact,
                () => _vm.CurrentTrig.SinExact, _vm.CurrentTrig.Sin);
            AddTrigRow(grid, 1, "cos", isExact,
                () => _vm.CurrentTrig.CosExact, _vm.CurrentTrig.Cos);
            AddTrigRow(grid, 2, "tan", isExact,
                () => _vm.CurrentTrig.TanExact, _vm.CurrentTrig.Tan);

            return grid;
        }

        /// <summary>
        /// Fills one grid row: the label goes in column 0 and the value in column 1, shown as LaTeX
        /// or as a placeholder text when undefined.
        /// </summary>
        private void AddTrigRow(Grid grid, int row, string name, bool isExact,
            Func<INumberSystem>? exactGetter, double approx)
        {
            FrameworkElement label = CreateTrigLaTeX(
                $"\\mathrm{{{name}}}\\,{AngleLaTeX()} =");

            PlaceInCell(grid, label, row, 0);

            FrameworkElement valueElement;
            // A non-finite value, for example tangent where it is undefined, shows the placeholder
            // instead of a number.
            if (double.IsNaN(approx) || double.IsInfinity(approx))
            {
                valueElement = LaTexRenderer.CreateMeasuredText(
                    "정의되지 않음",
                    TrigPanelFontSize);
            }
            else
            {
                string valueLatex = DecimalLaTeX(approx, "0.####");
                // The exact form replaces the four-place decimal only when available; a
                // NotSupportedException keeps the decimal.
                if (isExact)
                {
                    // The null-forgiving operator depends on callers passing a getter whenever
                    // isExact is true; each call in this class does.
                    try { valueLatex = exactGetter!().ToLaTeX(); }
                    catch (NotSupportedException) { }
                }
                valueElement = CreateTrigLaTeX(valueLatex);
            }

            PlaceInCell(grid, valueElement, row, 1);
        }

        /// <summary>
        /// Left-aligns and vertically centres the element, then adds it to the given cell.
        /// </summary>
        private static void PlaceInCell(Grid grid, FrameworkElement element,
            int row, int column)
        {
            element.HorizontalAlignment = HorizontalAlignment.Left;
            element.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            grid.Children.Add(element);
        }

        /// <summary>
        /// Builds a single-line "name θ = value" panel, used for the tangent label on the circle,
        /// with the same undefined, exact and decimal rules as AddTrigRow.
        /// </summary>
        private FrameworkElement BuildTrigEquation(string name, bool isExact,
    Func<INumberSystem>? exactGetter, double approx, Thickness margin)
        {
            var panel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = margin
            };

            panel.Children.Add(CreateTrigLaTeX(
                $"\\mathrm{{{name}}}\\,{AngleLaTeX()} ="));

            // An undefined value returns early with the placeholder, indented 4 px from the
            // equation.
            if (double.IsNaN(approx) || double.IsInfinity(approx))
            {
                var placeholder = LaTexRenderer.CreateMeasuredText("정의되지 않음", TrigPanelFontSize);
                placeholder.VerticalAlignment = VerticalAlignment.Center;
                placeholder.Margin = new Thickness(4, 0, 0, 0);
                panel.Children.Add(placeholder);
                return panel;
            }

            string valueLatex = DecimalLaTeX(approx, "0.####");

            if (isExact)
            {
                try
                {
                    valueLatex = exactGetter!().ToLaTeX();
                }
                catch (NotSupportedException)
                {
                }
            }

            panel.Children.Add(CreateTrigLaTeX(valueLatex));
            return panel;
        }

        /// <summary>
        /// Gives the angle text used in every label: degrees in degree input mode, otherwise a
        /// multiple of π when known, otherwise a decimal with up to four places.
        /// </summary>
        private string AngleLaTeX()
        {
            // In degree mode, π/3 is shown through DegreeLaTeX as 60 with a degree sign.
            if (_vm.IsDegreeAngleInput)
            {
                double degree = _vm.SelectedRadian * 180.0 / Math.PI;
                return DegreeLaTeX(degree);
            }

            Rational? piCoefficient = _vm.SelectedPiCoefficient;
            if (piCoefficient is not null)
                return Pi.ToLaTeX(piCoefficient);

            return DecimalLaTeX(_vm.SelectedRadian, "0.####");
        }

        private const double TrigPanelFontSize = 20;

        /// <summary>
        /// Renders LaTeX at the panel font size, aligned left and centred vertically, with an
        /// optional margin.
        /// </summary>
        private static FrameworkElement CreateTrigLaTeX(string latex, Thickness? margin = null)
        {
            Canvas latexElement = LaTexRenderer.Render(latex, TrigPanelFontSize, 1,null);
            latexElement.VerticalAlignment = VerticalAlignment.Center;
            latexElement.HorizontalAlignment = HorizontalAlignment.Left;
            if (margin.HasValue)
                latexElement.Margin = margin.Value;
            return latexElement;
        }

        private static string DecimalLaTeX(double value, string format) =>
            value.ToString(format, TrigPanelCulture);

        /// <summary>
        /// Shows a whole number when the value is within 1e-6 of an integer, otherwise up to two
        /// decimals, followed by the degree superscript: 59.9999999 gives 60 and 22.5 gives 22.5.
        /// </summary>
        private static string DegreeLaTeX(double degree)
        {
            double rounded = Math.Round(degree);
            string value = Math.Abs(degree - rounded) < 1e-6
                ? ((int)rounded).ToString(TrigPanelCulture)
                : degree.ToString("0.##", TrigPanelCulture);
            return value + @"^{\circ}";
        }
    }
}
