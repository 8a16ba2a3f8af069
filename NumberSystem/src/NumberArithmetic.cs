/*
 * Does exact +, −, ×, ÷ and negation on Rational, Radical and Pi values. Split simplifies each
 * operand and reads it as a coefficient times a unit: 1, √r or π. The operation works on the
 * coefficients and checks that the units can be combined. Join then builds the result back and
 * simplifies it. Operations whose result cannot be written as coefficient × one unit throw
 * NotSupportedException. Fraction formats a coefficient with its unit as plain text or as LaTeX.
 */
using System.Numerics;

namespace NumberSystem;

/// <summary>
/// INumberSystem 사이의 사칙연산.
/// 유한한 값은 모두 계수 × 단위(1, √r, π)로 보고, 결과도 같은 꼴로 쓸 수 있을 때만 계산합니다.
/// </summary>
internal static class NumberArithmetic
{
    private enum Unit { One, Root, Pi }

    /// <summary>
    /// Radicand only matters for Unit.Root. It is 1 for the other units, so Add can compare units
    /// and radicands together.
    /// </summary>
    private readonly record struct Term(Rational Coef, Unit Unit, BigInteger Radicand);

    /// <summary>
    /// Simplify runs first, so a Radical with radicand 1 is read as Rational and a zero Pi is read
    /// as zero. Any other kind of value throws.
    /// </summary>
    private static Term Split(INumberSystem value) => value.Simplify() switch
    {
        Rational r => new Term(r, Unit.One, BigInteger.One),
        Radical q => new Term(q.Coefficient, Unit.Root, q.Radicand),
        Pi p => new Term(p.Coefficient, Unit.Pi, BigInteger.One),
        _ => throw new NotSupportedException($"{value}은(는) 계산에 쓸 수 없습니다.")
    };

    private static INumberSystem Join(Rational coef, Unit unit, BigInteger radicand)
    {
        // A zero coefficient becomes Rational.Zero for every unit.
        if (coef.IsZero) return Rational.Zero;
        return unit switch
        {
            Unit.One => coef,
            Unit.Root => new Radical(coef, radicand).Simplify(),
            _ => new Pi(coef),
        };
    }

    private static NotSupportedException NotExact(INumberSystem a, string op, INumberSystem b)
        => new($"{a} {op} {b}은(는) 정확한 값으로 나타낼 수 없습니다.");

    public static INumberSystem Negate(INumberSystem value)
    {
        // Infinity and Undefined are handled here before Split, which would reject them. Infinity
        // flips its sign, and Undefined stays as it is.
        if (value is Infinity infinity) return Infinity.FromSign(-infinity.Sign);
        if (value is Undefined) return value;
        Term t = Split(value);
        return Join(-t.Coef, t.Unit, t.Radicand);
    }

    public static INumberSystem Add(INumberSystem a, INumberSystem b)
    {
        Term x = Split(a), y = Split(b);
        // Zero is checked before the unit rule, so 0 + √2 gives √2 even though the units differ.
        if (x.Coef.IsZero) return b.Simplify();
        if (y.Coef.IsZero) return a.Simplify();
        // 같은 단위끼리만 더할 수 있다: √2 + √2 = 2√2, π/2 + π = 3π/2
        if (x.Unit != y.Unit || x.Radicand != y.Radicand) throw NotExact(a, "+", b);
        return Join(x.Coef + y.Coef, x.Unit, x.Radicand);
    }

    public static INumberSystem Multiply(INumberSystem a, INumberSystem b)
    {
        Term x = Split(a), y = Split(b);
        Rational coef = x.Coef * y.Coef;
        // A zero product returns early, so 0 · π gives 0 without the unit check.
        if (coef.IsZero) return Rational.Zero;
        if (x.Unit == Unit.One) return Join(coef, y.Unit, y.Radicand);
        if (y.Unit == Unit.One) return Join(coef, x.Unit, x.Radicand);
        // √a·√b = √(ab). Pi·Pi and Pi·√r fall through and throw.
        if (x.Unit == Unit.Root && y.Unit == Unit.Root) return Join(coef, Unit.Root, x.Radicand * y.Radicand);
        throw NotExact(a, "×", b);
    }

    public static INumberSystem Divide(INumberSystem a, INumberSystem b)
    {
        Term x = Split(a), y = Split(b);
        if (y.Coef.IsZero) throw new DivideByZeroException($"{a}을(를) 0으로 나눌 수 없습니다.");
        Rational coef = x.Coef / y.Coef;
        if (coef.IsZero) return Rational.Zero;
        if (y.Unit == Unit.One) return Join(coef, x.Unit, x.Radicand);
        // π/π leaves only the ratio of the coefficients. For example, (3π/4)/(π/2) = 3/2.
        if (y.Unit == Unit.Pi && x.Unit == Unit.Pi) return coef;
        // c/√r = c·√r/r 로 분모를 유리화한다: 1/√2 = √2/2
        if (y.Unit == Unit.Root && x.Unit != Unit.Pi)
            return Join(coef / new Rational(y.Radicand, BigInteger.One), Unit.Root, x.Radicand * y.Radicand);
        throw NotExact(a, "÷", b);
    }

    /// <summary>
    /// 부호와 분수 꼴 문자열. 예: (-3/4, "π") → -3π/4, (1/2, "√3") → √3/2,
    /// LaTeX이면 (-3/4, "\pi") → -\frac{3\pi}{4}
    /// </summary>
    internal static string Fraction(Rational c, string unit, bool laTeX)
    {
        // The sign goes in front, and a numerator of 1 is dropped when a unit follows it. A
        // unitless 1 still prints "1".
        if (c.IsZero) return "0";
        string sign = c.IsNegative ? "-" : "";
        string num = unit.Length > 0 && c.Numerator.IsOne ? unit : c.Numerator + unit;
        if (c.Denominator.IsOne) return sign + num;
        return laTeX
            ? sign + "\\frac{" + num + "}{" + c.Denominator + "}"
            : sign + num + "/" + c.Denominator;
    }
}
