using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using DrawGraph;
using NumberSystem;

namespace TrigGraph;

public static class TrigAxisTickBuilder
{
    private const double MinTickPixelSpacing = 18;
    private const int MaxTickCount = 200;

    /// <summary>
    /// 위상 Bx+C가 π/2(sin/cos) 또는 π/4(tan)의 배수가 되는 x축 지점에 점선 눈금선과 π 배수 표시를 그려준다.
    /// 기본 눈금선을 그린 뒤에 호출해야 그 위에 겹쳐 나타난다.
    /// </summary>
    /// <param name="plane">눈금을 그릴 대상 그래프.</param>
    public static void DrawQuarterPeriodTicks(TrigFunctionPlane plane)
    {
        // With B zero the phase never changes and every x below would divide by zero.
        if (plane.B == 0d) return;

        // 눈금 간격 π/2(sin/cos) 또는 π/4(tan)
        double quarterStep = plane.FunctionKind == TrigFunctionKind.Tan
            ? Math.PI / 4d
            : Math.PI / 2d;

        // 표시할 분수 nπ/d의 분모 d
        int denominator = plane.FunctionKind == TrigFunctionKind.Tan ? 4 : 2;

        double visibleXStart = plane.VisibleXStart;
        double visibleXEnd = plane.VisibleXEnd;

        // 이웃한 눈금 사이의 화면상 간격(픽셀).
        // MinTickPixelSpacing보다 좁으면 눈금이 겹치므로 그리지 않는다.
        double quarterStepPixels = quarterStep / Math.Abs(plane.B) * plane.XCanvasInterval;

        if (quarterStepPixels < MinTickPixelSpacing)
        {
            return;
        }

        double nAtStart = (visibleXStart * plane.B + plane.C) / quarterStep;
        double nAtEnd = (visibleXEnd * plane.B + plane.C) / quarterStep;

        // B may be negative, so the ends are ordered here and widened by one so ticks that fall
        // right at an edge survive rounding; ticks outside the view are dropped in the loop.
        int minN = (int)Math.Floor(Math.Min(nAtStart, nAtEnd)) - 1;
        int maxN = (int)Math.Ceiling(Math.Max(nAtStart, nAtEnd)) + 1;

        // Caps the loop when the visible range holds too many quarter steps.
        if (maxN - minN > MaxTickCount)
        {
            return;
        }

        for (int n = minN; n <= maxN; n++)
        {
            double yTarget = n * quarterStep;
            double xTarget = (yTarget - plane.C) / plane.B;

            if (xTarget < visibleXStart || xTarget > visibleXEnd)
            {
                continue;
            }

            Point screenPoint = plane.ToScreenPoint(new Point(xTarget, 0));

            Line tickLine = new Line
            {
                X1 = screenPoint.X,
                Y1 = 0,
                X2 = screenPoint.X,
                Y2 = plane.Height,
                Stroke = Brushes.LightGray,
                StrokeThickness = 1,
                StrokeDashArray = new DoubleCollection { 2, 3 },
            };

            plane.Children.Add(tickLine);

            // nπ/d 값을 수식으로 표시한다.
            var tickLabel = (new Rational(n, denominator) * new Pi()).ToCanvas(13);

            // DesiredSize is only valid after Measure, and it is needed to centre the label 6 px
            // above the x-axis point.
            tickLabel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Canvas.SetLeft(tickLabel, screenPoint.X - tickLabel.DesiredSize.Width / 2);
            Canvas.SetTop(tickLabel, screenPoint.Y - tickLabel.DesiredSize.Height - 6);

            plane.Children.Add(tickLabel);
        }
    }
}
