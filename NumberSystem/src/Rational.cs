using System.Numerics;

namespace NumberSystem;

/// <summary>
/// BigInteger 분자/분모의 유리수. 항상 기약분수이고 분모는 양수입니다.
/// </summary>
public sealed class Rational : INumberSystem, IEquatable<Rational>
{
    public static readonly Rational Zero = new Rational(0);
    public static readonly Rational One = new Rational(1);

    /// <summary>부호를 포함한 분자.</summary>
    public BigInteger SignedNumerator { get; }

    /// <summary>부호를 뺀 분자. 부호는 IsNegative로 따로 읽습니다.</summary>
    public BigInteger Numerator => BigInteger.Abs(SignedNumerator);

    public BigInteger Denominator { get; }

    public Rational(long value) : this(new BigInteger(value), BigInteger.One) { }

    public Rational(long numerator, long denominator) : this(new BigInteger(numerator), new BigInteger(denominator)) { }

    public Rational(BigInteger numerator, BigInteger denominator)
    {
        // A zero denominator throws, so dividing by a zero Rational also throws here.
        if (denominator.IsZero)
            throw new DivideByZeroException("분모가 0인 유리수는 만들 수 없습니다.");

        // 부호는 분자에 두고 최대공약수로 약분한다: 2/-4 → -1/2
        if (denominator.Sign < 0)
        {
            numerator = -numerator;
            denominator = -denominator;
        }

        // GCD(0, d) is d, so every zero becomes 0/1.
        BigInteger gcd = BigInteger.GreatestCommonDivisor(numerator, denominator);
        SignedNumerator = numerator / gcd;
        Denominator = denominator / gcd;
    }

    /// <summary>decimal 값을 그대로(10의 거듭제곱 분모로) 옮깁니다: 22.5 → 45/2</summary>
    public Rational(decimal value) : this(DecimalMantissa(value), BigInteger.Pow(10, value.Scale)) { }

    /// <summary>double의 2진 값을 그대로 옮깁니다: 0.1 → 3602879701896397/36028797018963968</summary>
    public Rational(double value) : this(DoubleParts(value, out BigInteger denominator), denominator) { }

    private static BigInteger DecimalMantissa(decimal value)
    {
        int[] bits = decimal.GetBits(value);
        // decimal.GetBits gives the 96-bit unsigned integer in its first three words. The sign is
        // read from the value, and the scale becomes the power-of-ten denominator.
        BigInteger mantissa = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0];
        return value < 0 ? -mantissa : mantissa;
    }

    private static BigInteger DoubleParts(double value, out BigInteger denominator)
    {
        if (!double.IsFinite(value))
            throw new OverflowException($"{value}은(는) 유리수로 나타낼 수 없습니다.");

        long bits = BitConverter.DoubleToInt64Bits(value);
        // The 11-bit exponent and the 52-bit fraction are read from the IEEE 754 bit pattern.
        int exponent = (int)((bits >> 52) & 0x7FF);
        long mantissa = bits & 0xFFFFFFFFFFFFFL;
        // Normal numbers get their implicit leading 1 bit. Subnormals use exponent 1 without it.
        if (exponent == 0) exponent = 1; else mantissa |= 1L << 52;
        // 1075 = bias 1023 + 52 fraction bits, so value = mantissa · 2^exponent. For example, 0.5
        // has exponent 1022 and mantissa 2^52, giving 2^52 / 2^53 = 1/2.
        exponent -= 1075;

        BigInteger numerator = value < 0 ? -mantissa : mantissa;
        denominator = exponent < 0 ? BigInteger.Pow(2, -exponent) : BigInteger.One;
        return exponent > 0 ? numerator << exponent : numerator;
    }

    public bool IsZero => SignedNumerator.IsZero;
    public bool IsPositive => SignedNumerator.Sign > 0;
    public bool IsNegative => SignedNumerator.Sign < 0;
    public bool IsInteger => Denominator.IsOne;

    public Rational Negate() => new Rational(-SignedNumerator, Denominator);

    public INumberSystem Simplify() => this;

    public double ToDouble()
    {
        // 분자·분모가 double 범위를 넘으면 같은 비트 수만큼 줄여서 나눈다
        int shift = (int)Math.Max(Numerator.GetBitLength(), Denominator.GetBitLength()) - 1000;
        if (shift <= 0) return (double)SignedNumerator / (double)Denominator;
        return (double)(SignedNumerator >> shift) / (double)(Denominator >> shift);
    }

    public decimal ToDecimal() => (decimal)SignedNumerator / (decimal)Denominator;

    public string ToLaTeX() => NumberArithmetic.Fraction(this, "", laTeX: true);

    public override string ToString() => NumberArithmetic.Fraction(this, "", laTeX: false);

    public static Rational operator +(Rational a, Rational b)
        => new Rational(a.SignedNumerator * b.Denominator + b.SignedNumerator * a.Denominator, a.Denominator * b.Denominator);

    public static Rational operator -(Rational a, Rational b) => a + b.Negate();

    public static Rational operator *(Rational a, Rational b)
        => new Rational(a.SignedNumerator * b.SignedNumerator, a.Denominator * b.Denominator);

    public static Rational operator /(Rational a, Rational b)
        => new Rational(a.SignedNumerator * b.Denominator, a.Denominator * b.SignedNumerator);

    public static Rational operator -(Rational a) => a.Negate();

    public static explicit operator Rational(int value) => new Rational(value);

    public bool Equals(Rational? other)
        => other is not null && SignedNumerator == other.SignedNumerator && Denominator == other.Denominator;

    public override bool Equals(object? obj) => obj is Rational other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(SignedNumerator, Denominator);
}
