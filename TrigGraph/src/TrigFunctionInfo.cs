/*
 * Turns the current state of a TrigFunctionPlane into displayable facts about f(x)=A·trig(Bx+C)+D:
 * period, middle line, y-intercept, x-intercepts and tan asymptotes. Compute only reads the plane,
 * so it must run after the plane's coefficients and domain are set. Each builder first tries an
 * exact form: B must simplify to a nonzero Rational and C must be a rational multiple of π. When
 * that fails, it falls back to double approximations. Point lists solve Bx+C=(n+offset)π for n in
 * −20..20 and keep only the solutions inside the domain, or inside the visible x range when the
 * domain is null.
 */
using System.Windows;
using DrawGraph;
using NumberSystem;
using Trigonometry;

namespace TrigGraph;

/// <summary>
/// 삼각함수 그래프(TrigFunctionPlane)로부터 뽑은 계산 결과.
/// 호출부가 필요한 항목만 골라 쓸 수 있도록 항목별로 제공한다.
/// 문자열이 필요한 것은 *Text 꼴, 수식으로 표시된 것은 *Visual
/// (FrameworkElement)로 제공한다.
/// </summary>
public sealed class TrigFunctionInfo
{
    public FrameworkElement PeriodVisual { get; init; }

    public FrameworkElement MiddleLineVisual { get; init; }

    public FrameworkElement YInterceptVisual { get; init; }

    /// <summary>x축과의 교점들. 구할 수 없으면 비어 있는 목록이다.</summary>
    public IReadOnlyList<FrameworkElement> XInterceptVisuals { get; init; } = Array.Empty<FrameworkElement>();

    /// <summary>
    /// tan 그래프의 점근선 위치를 근사값 문자열로 담은 목록.
    /// </summary>
    public IReadOnlyList<string> AsymptoteTexts { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Shared placeholder for planes that have not been computed yet; its visuals are null and its
    /// lists are empty.
    /// </summary>
    public static readonly TrigFunctionInfo Empty = new TrigFunctionInfo();

    /// <summary>
    /// plane의 현재 상태(함수 종류, A/B/C/D, 정의역)로부터 모든 항목을 계산한다.
    /// </summary>
    public static TrigFunctionInfo Compute(TrigFunctionPlane plane)
    {
        FrameworkElement periodVisual = BuildPeriodVisual(plane);
        FrameworkElement middleLineVisual = BuildMiddleLineVisual(plane);
        FrameworkElement yInterceptVisual = BuildYInterceptVisual(plane);
        IReadOnlyList<FrameworkElement> xInterceptVisuals = BuildXInterceptVisuals(plane);
        IReadOnlyList<string> asymptoteTexts = BuildAsymptoteTexts(plane);

        return new TrigFunctionInfo
        {
            PeriodVisual = periodVisual,
            MiddleLineVisual = middleLineVisual,
            YInterceptVisual = yInterceptVisual,
            XInterceptVisuals = xInterceptVisuals,
            AsymptoteTexts = asymptoteTexts,
        };
    }

    /// <summary>
    /// Invariant culture keeps '.' as the decimal separator in generated LaTeX regardless of the
    /// user's locale.
    /// </summary>
    private static readonly System.Globalization.CultureInfo Inv =
        System.Globalization.CultureInfo.InvariantCulture;

    /// <summary>
    /// 정확한 값이 있으면 그 LaTeX를, 없으면 double 근사값의 LaTeX를 돌려준다.
    /// </summary>
    private static string ExactOrDoubleLaTeX(INumberSystem exact, double approx) =>
        exact?.ToLaTeX() ?? LaTeXHelper.DecimalText(approx);

    private static FrameworkElement BuildPeriodVisual(TrigFunctionPlane plane, int fontsize = 13)
    {
        // f(x)=A*sin(Bx+C)+D의 주기는 2π/|B| (tan은 π/|B|) — |B|를 써서 음수 주기를 만들지 않는다.
        int denominator = plane.FunctionKind == TrigFunctionKind.Tan ? 1 : 2;

        // The exact branch needs B to simplify to a nonzero Rational. For example, B=−2/3 gives
        // |B|=2/3, so a sin period is 2/(2/3)=3 and shows as 3π, while a tan period is 1/(2/3)=3/2
        // and shows as 3/2·π.
        if (plane.BExact?.Simplify() is Rational bExact && bExact.IsZero == false)
        {
            Rational absB = bExact.IsNegative ? bExact.Negate() : bExact;
            Rational periodCoefficient = new Rational(denominator) / absB;
            return LaTeXHelper.LabeledLaTeX("주기 = ", (periodCoefficient * new Pi()).ToLaTeX(), fontsize);
        }

        // Without an exact B, the period is shown as a decimal. For example, B=2 gives 2π/2≈3.14
        // for sin or cos.
        double period = denominator * Math.PI / Math.Abs(plane.B);
        return LaTeXHelper.LabeledLaTeX("주기 = ", LaTeXHelper.DecimalText(period), fontsize);
    }

    private static FrameworkElement BuildMiddleLineVisual(TrigFunctionPlane plane) =>
        LaTeXHelper.LabeledLaTeX("중심선: y = ", ExactOrDoubleLaTeX(plane.DExact, plane.D));

    private static FrameworkElement BuildYInterceptVisual(TrigFunctionPlane plane)
    {
        // The y-intercept is f(0)=A·trig(C)+D, so an exact value is possible only when C is a
        // rational multiple of π.
        if (Pi.TryGetPiCoefficient(plane.CExact, out Rational cCoefficient))
        {
            // A NotSupportedException from the angle lookup is swallowed so that the decimal
            // fallback still produces a result.
            try
            {
                CoordinateTrig query = new CoordinateTrig();
                // In PiRadian mode the coefficient is read as a multiple of π, so a coefficient of
                // 1/6 means the angle π/6.
                query.UpdateByAngle(cCoefficient, AngleMode.PiRadian);

                // Only valid, exact table values are used; any other result falls through to the
                // decimal computation below.
                if (query is { IsValid: true, IsExact: true })
                {
                    INumberSystem baseExact = plane.FunctionKind switch
                    {
                        TrigFunctionKind.Sin => query.SinExact,
                        TrigFunctionKind.Cos => query.CosExact,
                        _ => query.TanExact,
                    };

                    string baseExactPlusD = LaTeXHelper.FactorLaTeX(baseExact) +
                                       LaTeXHelper.SignedTermLaTeX(plane.DExact, plane.D);

                    return LaTeXHelper.LabeledLaTeX("y절편: ",
                        $@"\left({ExactOrDoubleLaTeX(plane.AExact, plane.A)}\right)" +
                        $@"\times {baseExactPlusD}");
                }
            }
            catch (NotSupportedException)
            {
            }
        }

        // The fallback uses the double C in radians, matching the plotted expression.
        double baseValue = plane.FunctionKind switch
        {
            TrigFunctionKind.Sin => Math.Sin(plane.C),
            TrigFunctionKind.Cos => Math.Cos(plane.C),
            _ => Math.Tan(plane.C),
        };

        return LaTeXHelper.LabeledLaTeX("y절편: ",
          LaTeXHelper.DecimalText(plane.A * baseValue + plane.D));
    }

    /// <summary>
    /// B가 유리수이고 C가 π의 유리수 배(또는 0)일 때, B와 C의 π 계수를 돌려준다.
    /// </summary>
    private static bool TryGetLinearPiParameters(
        TrigFunctionPlane plane,
        out Rational b,
        out Rational cCoeff)
    {
        // The out parameters are assigned first because every false return must still leave them
        // set.
        b = Rational.One;
        cCoeff = Rational.Zero;

        if (plane.BExact?.Simplify() is not Rational exactB || exactB.IsZero)
        {
            return false;
        }

        b = exactB;

        if (plane.CExact != null)
        {
            return Pi.TryGetPiCoefficient(plane.CExact, out cCoeff);
        }

        // With no exact C, only a C that is effectively zero counts; cCoeff then stays Zero.
        return Math.Abs(plane.C) < 1e-12;
    }

    // Bx+C=(n+offset)π의 해 x를 정의역 안에서 찾아 수식으로 만든다.
    private static List<FrameworkElement> BuildPiPointVisuals(
        TrigFunctionPlane plane,
        Rational offset,
        string prefix,
        double fontSize,
        int maxCount)
    {
        List<FrameworkElement> visuals = new();

        if (!TryGetLinearPiParameters(plane, out Rational b, out Rational cCoeff))
        {
            return visuals;
        }

        double domainStart = plane.DomainStart ?? plane.VisibleXStart;
        double domainEnd = plane.DomainEnd ?? plane.VisibleXEnd;

        // Only n from −20 to 20 is tried, and the loop stops once maxCount visuals exist.
        // Solutions outside that range of n are never listed, even if they lie inside the domain.
        for (int n = -20; n <= 20 && visuals.Count < maxCount; n++)
        {
            Rational nValue = new Rational(n) + offset;
            // Worked example: offset=1/2, cCoeff=0, b=2. For n=0, x=(1/2)/2=1/4, which is shown as
            // π/4.
            Rational xValue = (nValue - cCoeff) / b;
            // xValue is a coefficient of π, so it is multiplied by π before comparing it with the
            // domain in plane units.
            double xDouble = xValue.ToDouble() * Math.PI;

            if (xDouble < domainStart || xDouble > domainEnd)
            {
                continue;
            }

            string content = prefix + (xValue * new Pi()).ToLaTeX();
            visuals.Add(LaTeXHelper.LabeledLaTeX(string.Empty, content, fontSize));
        }

        return visuals;
    }

    /// <summary>
    /// D가 0일 때 Bx+C=nπ(cos는 nπ+π/2)를 정확한 유리수로 풀어 x절편을 만든다.
    /// </summary>
    private static IReadOnlyList<FrameworkElement> BuildXInterceptVisuals(TrigFunctionPlane plane)
    {
        // An exact D decides whether D is zero when one is present; otherwise the double must be
        // exactly 0.
        bool isDZero = plane.DExact is { } dExact
            ? dExact.IsZero
            : plane.D == 0;

        // With a nonzero D, the zeros of A·trig(Bx+C)+D are not these π points, so no intercepts
        // are produced.
        if (!isDZero)
            return new List<FrameworkElement>();

        // cos is zero at nπ+π/2. Both sin and tan take the other branch here and are zero at nπ.
        Rational offset = plane.FunctionKind == TrigFunctionKind.Cos ? new Rational(1, 2) : Rational.Zero;
        // At most 12 intercepts are produced, using font size 12.
        return BuildPiPointVisuals(plane, offset, "x=", 12, 12);
    }

    /// <summary>
    /// tan(Bx+C)의 점근선(Bx+C=nπ+π/2)을 수식으로 만든다.
    /// 정확히 풀 수 없으면 근사값으로 표시한다.
    /// </summary>
    private static IReadOnlyList<FrameworkElement> BuildAsymptoteVisuals(TrigFunctionPlane plane)
    {
        if (plane.FunctionKind is not TrigFunctionKind.Tan)
            return Array.Empty<FrameworkElement>();

        if (TryGetLinearPiParameters(plane, out Rational b, out Rational cCoefficient))
        {
            return BuildPiPointVisuals(plane,
                new Rational(1, 2),
                "x=",
                12,
                41);
        }

        List<FrameworkElement> visuals = new();
        double domainStart = plane.DomainStart ?? plane.VisibleXStart;
        double domainEnd = plane.DomainEnd ?? plane.VisibleXEnd;

        for (int n = -20; n <= 20; n++)
        {
            double x = ((Math.PI / 2) + n * Math.PI - plane.C) / plane.B;

            if (!(x >= domainStart && x <= domainEnd))
            {
                continue;
            }

            string content = "x\\approx " +
                             x.ToString("0.###", Inv);
            visuals.Add(
                LaTeXHelper.LabeledLaTeX(string.Empty, content, 12));
        }

        return visuals;
    }

    /// <summary>
    /// tan(Bx+C)의 점근선 x=(π/2+nπ-C)/B 가운데 정의역 안에 있는 것들을 근사값 문자열로 만든다.
    /// </summary>
    private static IReadOnlyList<string> BuildAsymptoteTexts(TrigFunctionPlane plane)
    {
        if (plane.FunctionKind is not TrigFunctionKind.Tan)
            return Array.Empty<string>();

        List<string> texts = new();
        double domainStart = plane.DomainStart ?? plane.VisibleXStart;
        double domainEnd = plane.DomainEnd ?? plane.VisibleXEnd;

        for (int n = -20; n <= 20; n++)
        {
            // Worked example: B=1, C=0, n=0 gives x=π/2≈1.571, added as "x≈1.571". Unlike the
            // point lists, this always uses the double B and C and has no count limit.
            double x = ((Math.PI / 2) + n * Math.PI - plane.C) / plane.B;

            if (!(x >= domainStart && x <= domainEnd))
            {
                continue;
            }

            texts.Add($"x≈{x:F3}");
        }

        return texts;
    }

}
