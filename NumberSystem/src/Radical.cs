/*
 * Represents coefficient × √radicand with the radicand kept square-free. The internal constructor
 * runs SplitSquare on every new value. It moves square factors into the coefficient, so equal
 * values have equal fields and Equals can compare them field by field. Sqrt turns a Rational into
 * this form. Simplify lowers the value to a Rational when the radicand is 1 or the coefficient is
 * 0. Arithmetic is done by NumberArithmetic.
 */
using System.Numerics;

namespace NumberSystem;

/// <summary>
/// 계수 × √근호안. 근호 안은 제곱 인수를 뺀 양의 정수로 둡니다: √12 = 2√3.
/// </summary>
public sealed class Radical : INumberSystem, IEquatable<Radical>
{
    public Rational Coefficient { get; }

    public BigInteger Radicand { get; }

    /// <summary>ⁱⁿᵈᵉˣ√radicand. 제곱근(index 2)만 정확히 다룹니다: new Radical(2, 3) = √3</summary>
    public Radical(int index, int radicand) : this(Rational.One, radicand)
    {
        if (index != 2)
            throw new NotSupportedException($"{index}제곱근은 지원하지 않습니다.");
    }

    internal Radical(Rational coefficient, BigInteger radicand)
    {
        if (radicand.Sign < 0)
            throw new NotSupportedException($"√({radicand})는 실수가 아닙니다.");

        SplitSquare(radicand, out BigInteger outside, out BigInteger inside);
        // Square factors are multiplied into the coefficient. For example, coefficient 1 and
        // radicand 12 give 2 · √3.
        Coefficient = coefficient * new Rational(outside, BigInteger.One);
        Radicand = inside;
    }

    /// <summary>유리수의 정확한 제곱근: √(1/4) = 1/2, √(1/2) = √2/2. 그 밖의 값은 NotSupportedException.</summary>
    public static INumberSystem Sqrt(INumberSystem value)
    {
        if (value.Simplify() is not Rational r)
            throw new NotSupportedException($"√({value})는 정확한 값으로 나타낼 수 없습니다.");

        // √(p/q) = √(pq)/q
        return new Radical(new Rational(BigInteger.One, r.Denominator), r.SignedNumerator * r.Denominator).Simplify();
    }

    /// <summary>n = outside² × inside 로 나눕니다. 작은 인수는 나눠 보고, 남은 수가 제곱수인지도 봅니다.</summary>
    private static void SplitSquare(BigInteger n, out BigInteger outside, out BigInteger inside)
    {
        outside = BigInteger.One;
        inside = n;
        // Trial division by i² goes up to i = 100,000 and stops early once i² exceeds what is
        // left. For 12: 12 % 4 = 0 gives outside 2 and inside 3, then 9 > 3 ends the loop.
        for (int i = 2; i <= 100_000 && i * (BigInteger)i <= inside; i++)
        {
            while ((inside % (i * i)).IsZero)
            {
                outside *= i;
                inside /= i * i;
            }
        }

        // Whatever is left is checked for being a whole square, which catches large square factors
        // the loop did not reach. For n = 0 this gives outside 0 and inside 1, so the value
        // becomes zero.
        BigInteger root = IntegerSqrt(inside);
        if (root * root == inside)
        {
            outside *= root;
            inside = BigInteger.One;
        }
    }

    /// <summary>
    /// Newton's iteration for the floor of √n, stopping when the estimate stops decreasing. For n =
    /// 10: estimates 10, 5, 3, then 3 again, giving 3.
    /// </summary>
    private static BigInteger IntegerSqrt(BigInteger n)
    {
        if (n < 2) return n;
        BigInteger x = n;
        BigInteger y = (x + 1) / 2;
        while (y < x)
        {
            x = y;
            y = (x + n / x) / 2;
        }
        return x;
    }

    public bool IsZero => Coefficient.IsZero;
    public bool IsPositive => Coefficient.IsPositive;
    public bool IsNegative => Coefficient.IsNegative;

    public INumberSystem Simplify()
        => Coefficient.IsZero ? Rational.Zero : Radicand.IsOne ? Coefficient : this;

    public double ToDouble() => Coefficient.ToDouble() * Math.Sqrt((double)Radicand);

    public string ToLaTeX() => NumberArithmetic.Fraction(Coefficient, "\\sqrt{" + Radicand + "}", laTeX: true);

    public override string ToString() => NumberArithmetic.Fraction(Coefficient, "√" + Radicand, laTeX: false);

    /// <summary>
    /// The result is typed as INumberSystem because the product can simplify to a Rational, for
    /// example 0 · √2.
    /// </summary>
    public static INumberSystem operator *(Rational a, Radical b) => NumberArithmetic.Multiply(a, b);

    public bool Equals(Radical? other)
        => other is not null && Coefficient.Equals(other.Coefficient) && Radicand == other.Radicand;

    public override bool Equals(object? obj) => obj is Radical other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Coefficient, Radicand);
}
