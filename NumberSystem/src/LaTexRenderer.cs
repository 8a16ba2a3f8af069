/*
 * Typesets a LaTeX string onto a WPF Canvas. Render hands the parser's node tree to
 * Layout.Measure, which walks it recursively and returns a Box for each node. A Box holds the
 * node's width, its height above the baseline and its depth below it, plus a closure that draws
 * the node later at a given left x and baseline y. Boxes are built bottom-up, and a parent keeps
 * its children's boxes inside its own draw closure. Nothing touches the canvas until the root box
 * is drawn, and then every closure runs in one pass. The two extension blocks wrap Render for
 * INumberSystem values and for π multiples.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace NumberSystem;

/// <summary>
/// LaTeX 문자열을 WPF Canvas 위에 조판합니다.
/// LaTeXParser가 만든 배치 트리를 상자(너비, 기준선 위 높이, 아래 깊이)로 재고,
/// 글자는 TextBlock, 분수선은 Line, 근호는 Polyline으로 그립니다.
/// Canvas의 Width/Height는 수식 크기로 정해 두므로 Measure 후 DesiredSize로 배치할 수 있습니다.
/// </summary>
public static class LaTexRenderer
{
    /// <summary>
    /// The comma-separated list is a WPF font fallback chain; it is shared by the measured
    /// TextBlocks and by every glyph the layout draws.
    /// </summary>
    private static readonly FontFamily MathFont = new("Times New Roman, Segoe UI Symbol, Malgun Gothic");

    /// <param name="latex">그릴 수식.</param>
    /// <param name="fontSize">글자 크기(px).</param>
    /// <param name="decimalPlaces">수식 안의 소수를 이 자리까지 반올림합니다.</param>
    /// <param name="foreground">글자와 선의 색. null이면 검정.</param>
    public static Canvas Render(string latex, double fontSize = 18, int decimalPlaces = 2, Brush? foreground = null)
    {
        // One Layout is made per call, so the brush and rounding setting reach every nested
        // measurement without being passed down.
        var layout = new Layout(foreground ?? Brushes.Black, decimalPlaces);
        Box box = layout.Measure(LaTeXParser.Parse(latex), fontSize);

        // Total height is ascent plus descent. For example, ascent 14 and descent 5 give a 19 px
        // canvas, which lets a parent Measure it and read DesiredSize.
        var canvas = new Canvas { Width = box.Width, Height = box.Ascent + box.Descent };
        // The baseline is put at y = Ascent so the tallest part of the formula touches the canvas
        // top and the deepest part touches its bottom.
        box.Draw(canvas, 0, box.Ascent);
        return canvas;
    }

    /// <summary>수식이 아닌 글자 한 줄. 호출하는 쪽이 정렬과 여백을 정합니다.</summary>
    public static TextBlock CreateMeasuredText(string text, double fontSize)
    {
        var block = new TextBlock { Text = text, FontSize = fontSize, FontFamily = MathFont };
        // Measuring against infinite space gives the text its natural one-line size, so
        // DesiredSize can be read as soon as this returns.
        block.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        return block;
    }

    /// <summary>
    /// Adds an instance ToCanvas to every INumberSystem. It always uses Render's default rounding
    /// of 2 decimal places.
    /// </summary>
    extension(INumberSystem value)
    {
        /// <summary>값의 ToLaTeX()를 그린 Canvas.</summary>
        public Canvas ToCanvas(double fontSize) => Render(value.ToLaTeX(), fontSize);
    }

    /// <summary>
    /// Adds a static member to the Pi type itself, so callers write Pi.ToCanvas(coefficient)
    /// without having a Pi instance.
    /// </summary>
    extension(Pi)
    {
        /// <summary>coefficient·π를 그린 Canvas: 1/3 → π/3</summary>
        public static Canvas ToCanvas(Rational coefficient, double fontSize = 18, int decimalPlaces = 2)
            => Render(Pi.ToLaTeX(coefficient), fontSize, decimalPlaces);
    }

    /// <summary>잰 상자: 기준선에서 위로 Ascent, 아래로 Descent. Draw(canvas, 왼쪽 x, 기준선 y).</summary>
    private sealed record Box(double Width, double Ascent, double Descent, Action<Canvas, double, double> Draw);

    /// <summary>
    /// The primary-constructor parameters are captured once and used by all the Measure methods and
    /// by their draw closures.
    /// </summary>
    private sealed class Layout(Brush brush, int decimalPlaces)
    {
        /// <summary>
        /// Nested fractions and exponents shrink by a factor on each level; this floor keeps them
        /// readable. At 18 px, fractions go 14.4, 11.52, 9.22, 7.37 and then stay at 7.
        /// </summary>
        private const double MinFontSize = 7;

        /// <summary>
        /// Dispatches on the node type and recurses for every child. A space has its width in ems
        /// times the font size, no height, and draws nothing. Any other node type throws.
        /// </summary>
        public Box Measure(LaTeXNode node, double size) => node switch
        {
            LaTeXRow row => MeasureRow(row, size),
            LaTeXSymbol symbol => MeasureText(FormatNumber(symbol), symbol.Kind == LaTeXSymbolKind.Variable, size),
            LaTeXSpace space => new Box(space.Em * size, 0, 0, (_, _, _) => { }),
            LaTeXFraction fraction => MeasureFraction(fraction, size),
            LaTeXRoot root => MeasureRoot(root, size),
            LaTeXSuperscript script => MeasureSuperscript(script, size),
            LaTeXDelimited delimited => MeasureDelimited(delimited, size),
            _ => throw new NotSupportedException(node.GetType().Name),
        };

        /// <summary>
        /// Only number symbols that parse as an invariant-culture decimal are rounded; variables,
        /// operators and unparseable text pass through unchanged.
        /// </summary>
        private string FormatNumber(LaTeXSymbol symbol)
        {
            // A negative decimalPlaces is clamped to 0 both for rounding and for the format
            // string.
            if (symbol.Kind != LaTeXSymbolKind.Number || !decimal.TryParse(symbol.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal value))
                return symbol.Text;
            // 0.7854 → 0.79 (decimalPlaces 2), 뒤의 0은 쓰지 않는다
            return Math.Round(value, Math.Max(0, decimalPlaces), MidpointRounding.AwayFromZero)
                .ToString("0." + new string('#', Math.Max(0, decimalPlaces)), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Variables are passed italic = true, and everything else is upright.
        /// </summary>
        private Box MeasureText(string text, bool italic, double size)
        {
            var typeface = new Typeface(MathFont, italic ? FontStyles.Italic : FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            var formatted = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, size, brush, 1.0);
            // FormattedText.Baseline is the distance from the text's top to its baseline. That
            // gives the box's ascent, and the rest of the line height is its descent.
            double ascent = formatted.Baseline;

            // Trailing spaces count toward the width so that spacing inside the text is kept.
            return new Box(formatted.WidthIncludingTrailingWhitespace, ascent, formatted.Height - ascent, (canvas, x, baseline) =>
            {
                var block = new TextBlock
                {
                    Text = text,
                    FontFamily = MathFont,
                    FontStyle = typeface.Style,
                    FontSize = size,
                    Foreground = brush,
                };
                Canvas.SetLeft(block, x);
                // The TextBlock is placed by its top edge. Moving it up by the measured ascent
                // puts its baseline on the requested line, because it is given the same family,
                // style and size that were measured.
                Canvas.SetTop(block, baseline - ascent);
                canvas.Children.Add(block);
            });
        }

        private Box MeasureRow(LaTeXRow row, double size)
        {
            // Offsets are relative to the row's left edge, so the draw closure only adds the row's
            // x.
            var parts = new List<(double Offset, Box Box)>();
            double width = 0, ascent = 0, descent = 0;
            LaTeXNode? previous = null;

            foreach (LaTeXNode item in row.Items)
            {
                // 이항 연산자와 관계 기호는 앞뒤로 띄우고, 맨 앞·간격·기호·여는 괄호 뒤의 부호(-x)는 붙인다
                bool isOperator = item is LaTeXSymbol { Kind: LaTeXSymbolKind.Operator };
                // A minus counts as a sign rather than a binary operator when it comes first, or
                // after a space, an operator, punctuation, or any "(" symbol. So "(-x" stays
                // tight, while "a - b" is spaced.
                bool isUnary = isOperator && (previous is null or LaTeXSpace
                    or LaTeXSymbol { Kind: LaTeXSymbolKind.Operator or LaTeXSymbolKind.Punctuation } or LaTeXSymbol { Text: "(" });
                // A binary operator gets 0.22 em on each side. At size 18 that is 3.96 px, and the
                // row grows by the operator's width plus 7.92 px.
                double gap = isOperator && !isUnary ? size * 0.22 : 0;

                Box box = Measure(item, size);
                parts.Add((width + gap, box));
                width += box.Width + 2 * gap;
                // Punctuation takes no space in front but adds 0.17 em after itself.
                if (item is LaTeXSymbol { Kind: LaTeXSymbolKind.Punctuation }) width += size * 0.17;
                // The row's height is the tallest ascent and the deepest descent of its items,
                // because all items share one baseline. An empty row measures 0 × 0.
                ascent = Math.Max(ascent, box.Ascent);
                descent = Math.Max(descent, box.Descent);
                previous = item;
            }

            return new Box(width, ascent, descent, (canvas, x, baseline) =>
            {
                foreach ((double offset, Box box) in parts)
                    box.Draw(canvas, x + offset, baseline);
            });
        }

        private Box MeasureFraction(LaTeXFraction fraction, double size)
        {
            // Numerator and denominator are set at 80% size, but never below MinFontSize.
            double inner = Math.Max(MinFontSize, size * 0.8);
            Box numerator = Measure(fraction.Numerator, inner);
            Box denominator = Measure(fraction.Denominator, inner);

            double thickness = Math.Max(1, size * 0.05);
            // All vertical values are measured from the baseline upward to the bar's center. At
            // size 18: thickness max(1, 0.9) = 1, axis 4.86, gap 1.44 and pad 1.8.
            double axis = size * 0.27;   // 분수선의 높이: 빼기 기호의 높이쯤
            double gap = size * 0.08;
            double pad = size * 0.1;
            // The wider part sets the width, and pad adds 1.8 px on each side at size 18. The
            // narrower part is centered at draw time.
            double width = Math.Max(numerator.Width, denominator.Width) + 2 * pad;

            // Above the baseline: the axis, half the bar, the gap, then the whole numerator
            // height. Below it: the whole denominator, the gap and half the bar, minus the axis
            // that lifts the bar.
            double ascent = axis + thickness / 2 + gap + numerator.Descent + numerator.Ascent;
            double descent = denominator.Ascent + denominator.Descent + gap + thickness / 2 - axis;

            return new Box(width, ascent, descent, (canvas, x, baseline) =>
            {
                double barY = baseline - axis;
                // The numerator's baseline is set so that its descent ends exactly one gap above
                // the bar. The denominator's baseline is set so that its ascent starts one gap
                // below the bar.
                numerator.Draw(canvas, x + (width - numerator.Width) / 2, barY - thickness / 2 - gap - numerator.Descent);
                denominator.Draw(canvas, x + (width - denominator.Width) / 2, barY + thickness / 2 + gap + denominator.Ascent);
                // The bar runs from pad/2 to width − pad/2, so it reaches half a pad past the
                // wider part on each side.
                canvas.Children.Add(new Line { X1 = x + pad / 2, X2 = x + width - pad / 2, Y1 = barY, Y2 = barY, Stroke = brush, StrokeThickness = thickness });
            });
        }

        private Box MeasureRoot(LaTeXRoot root, double size)
        {
            // Unlike a fraction, the radicand keeps the full font size.
            Box body = Measure(root.Radicand, size);
            double thickness = Math.Max(1, size * 0.05);
            double gap = size * 0.1;
            double sign = size * 0.6;
            double pad = size * 0.1;

            // The sign takes 0.6 em and the overbar adds pad past the body. Ascent grows by the
            // gap and the stroke thickness so the overbar stays inside the box.
            return new Box(sign + body.Width + pad, body.Ascent + gap + thickness, body.Descent, (canvas, x, baseline) =>
            {
                // The sign's height spans from one gap above the body down to the body's bottom,
                // so a taller radicand gets a taller sign.
                double top = baseline - body.Ascent - gap;
                double bottom = baseline + body.Descent;
                double height = bottom - top;
                // The points trace the sign's shape: start at 35% height on the left, a short rise
                // to 45%, down to the bottom at 55% of the sign width, up to the top at the sign's
                // right edge, then right along the overbar. Round joins smooth the corners.
                canvas.Children.Add(new Polyline
                {
                    Points =
                    [
                        new Point(x, bottom - height * 0.35),
                        new Point(x + sign * 0.25, bottom - height * 0.45),
                        new Point(x + sign * 0.55, bottom),
                        new Point(x + sign, top),
                        new Point(x + sign + body.Width + pad, top),
                    ],
                    Stroke = brush,
                    StrokeThickness = thickness,
                    StrokeLineJoin = PenLineJoin.Round,
                });
                body.Draw(canvas, x + sign, baseline);
            });
        }

        private Box MeasureSuperscript(LaTeXSuperscript script, double size)
        {
            Box baseBox = Measure(script.Base, size);
            // The exponent is set at 70% size, floored at MinFontSize. At size 18 the exponent is
            // 12.6 px and its baseline is raised 7.2 px.
            Box exponent = Measure(script.Exponent, Math.Max(MinFontSize, size * 0.7));
            double shift = size * 0.4;

            // The exponent sits right after the base with no gap. The box grows upward if the
            // raised exponent is taller than the base, and downward only if its depth exceeds the
            // shift.
            return new Box(baseBox.Width + exponent.Width,
                Math.Max(baseBox.Ascent, shift + exponent.Ascent),
                Math.Max(baseBox.Descent, exponent.Descent - shift),
                (canvas, x, baseline) =>
                {
                    baseBox.Draw(canvas, x, baseline);
                    exponent.Draw(canvas, x + baseBox.Width, baseline - shift);
                });
        }

        private Box MeasureDelimited(LaTeXDelimited delimited, double size)
        {
            Box body = Measure(delimited.Body, size);
            // 괄호 글자를 내용 높이만큼 키우고, 괄호의 가운데를 내용의 가운데에 맞춘다
            double probe = Measure(new LaTeXSymbol("(", LaTeXSymbolKind.Text), size).Ascent;
            // Scale makes the delimiter about 10% shorter than the body relative to the probe, and
            // never smaller than normal. For body height 40 and probe 16, scale = 40 / 17.6 ≈
            // 2.27.
            double scale = Math.Max(1, (body.Ascent + body.Descent) / (probe * 1.1));
            Box left = Delimiter(delimited.Left, size * scale);
            Box right = Delimiter(delimited.Right, size * scale);
            // Center is how far the body's vertical middle sits above the baseline. For ascent 30
            // and descent 10 it is 10.
            double center = (body.Ascent - body.Descent) / 2;

            double Half(Box b) => (b.Ascent + b.Descent) / 2;
            // The box grows only where the scaled delimiters, centered on the body's middle, reach
            // past the body.
            double ascent = Math.Max(body.Ascent, center + Math.Max(Half(left), Half(right)));
            double descent = Math.Max(body.Descent, Math.Max(Half(left), Half(right)) - center);

            return new Box(left.Width + body.Width + right.Width, ascent, descent, (canvas, x, baseline) =>
            {
                double middle = baseline - center;
                // The baseline y is chosen so that the delimiter's own middle, Half above its
                // bottom, lands on the body's middle line.
                left.Draw(canvas, x, middle + Half(left) - left.Descent);
                body.Draw(canvas, x + left.Width, baseline);
                right.Draw(canvas, x + left.Width + body.Width, middle + Half(right) - right.Descent);
            });
        }

        private Box Delimiter(string text, double size)
            => text.Length == 0 ? new Box(0, 0, 0, (_, _, _) => { }) : MeasureText(text, false, size);
    }
}
