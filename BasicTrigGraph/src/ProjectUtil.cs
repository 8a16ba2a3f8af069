/*
 * Helpers for drawing on a WPF Canvas and for handling angles and input. MakeDot and MakeLine
 * build shapes positioned in canvas coordinates, NormalizeDegree turns radians into degrees, and
 * RestrictToNumericInput filters typed text on a MathBox.
 */
namespace BasicTrigGraph
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    public static class ProjectUtil
    {
        /// <summary>
        /// The ellipse is 2×radius wide and offset by radius, so it is centred on the point: radius
        /// 4 at (100, 50) gives an 8×8 dot whose top-left is (96, 46).
        /// </summary>
        public static Ellipse MakeDot(Point screen, Brush dotColor, double radius = 4.0)
        {
            Ellipse e = new Ellipse { Width = radius * 2.0, Height = radius * 2.0, Fill = dotColor };
            Canvas.SetLeft(e, screen.X - radius);
            Canvas.SetTop(e, screen.Y - radius);
            return e;
        }

        public static double NormalizeDegree(double radian)
        {
            // 라디안 -> 도 변환 후 0~360 범위로 정규화합니다.
            double deg = (radian * 180.0 / Math.PI) % 360.0;
            // % keeps the sign of the dividend, so negatives are shifted up: -π/2 gives -90, then
            // 270; 3π gives 540 % 360 = 180.
            if (deg < 0.0)
            {
                deg += 360.0;
            }

            return deg;
        }

        public static Line MakeLine(double x1, double y1, double x2, double y2, double strokeThickness, Brush color)
        {
            return new Line { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, StrokeThickness = strokeThickness ,Stroke = color};
        }
        public static void RestrictToNumericInput(MathCalc.MathBox box)
        {
            box.PreviewTextInput += (_, e) =>
            {
                string input = e.Text;
                for (int i = 0; i < input.Length; i++)
                {
                    char ch = input[i];
                    // The whole input chunk is rejected if any character is not a digit, '.' or
                    // '-'; where or how often '.' and '-' appear is not checked.
                    if (!char.IsDigit(ch) && ch != '.' && ch != '-')
                    {
                        e.Handled = true;
                        break;
                    }
                }
            };
        }
    }
}
