/*
 * Represents an exact rational multiple of π. The coefficient is an immutable Rational, so
 * equality and hashing follow the reduced fraction. Simplify turns a zero multiple into
 * Rational.Zero, and TryGetPiCoefficient builds on that to accept both π multiples and plain zero.
 * Text and LaTeX output go through NumberArithmetic.Fraction with a π unit.
 */
namespace NumberSystem;

/// <summary>
/// 계수 × π. new Pi()는 π입니다.
/// </summary>
public sealed class Pi : INumberSystem, IEquatable<Pi>
{
    public Rational Coefficient { get; }

    public Pi() : this(Rational.One) { }

    public Pi(Rational coefficient)
    {
        Coefficient = coefficient ?? throw new ArgumentNullException(nameof(coefficient));
    }

    /// <summary>
    /// value가 π의 유리수 배이면 그 계수를 돌려줍니다. 0은 0·π로 봅니다.
    /// null이나 그 밖의 값은 false이고 계수는 0입니다.
    /// </summary>
    public static bool TryGetPiCoefficient(INumberSystem? value, out Rational coefficient)
    {
        // After Simplify, a zero Pi has become Rational.Zero, so the second case catches both 0
        // and 0·π.
        switch (value?.Simplify())
        {
            case Pi pi:
                coefficient = pi.Coefficient;
                return true;
            case Rational { IsZero: true }:
                coefficient = Rational.Zero;
                return true;
            default:
                coefficient = Rational.Zero;
                return false;
        }
    }

    /// <summary>coefficient·π의 LaTeX: 1/3 → \frac{\pi}{3}, -3/4 → -\frac{3\pi}{4}, 2 → 2\pi, 0 → 0</summary>
    public static string ToLaTeX(Rational coefficient) => NumberArithmetic.Fraction(coefficient, "\\pi", laTeX: true);

    public bool IsZero => Coefficient.IsZero;
    public bool IsPositive => Coefficient.IsPositive;
    public bool IsNegative => Coefficient.IsNegative;

    /// <summary>
    /// Only zero is changed. A nonzero Pi is returned as the same instance.
    /// </summary>
    public INumberSystem Simplify() => Coefficient.IsZero ? Rational.Zero : this;

    public double ToDouble() => Coefficient.ToDouble() * Math.PI;

    public string ToLaTeX() => ToLaTeX(Coefficient);

    public override string ToString() => NumberArithmetic.Fraction(Coefficient, "π", laTeX: false);

    /// <summary>
    /// These operators skip Simplify, so a zero coefficient still gives a Pi. Dividing by a zero
    /// Rational throws from the Rational division.
    /// </summary>
    public static Pi operator *(Rational a, Pi b) => new Pi(a * b.Coefficient);

    public static Pi operator /(Pi a, Rational b) => new Pi(a.Coefficient / b);

    /// <summary>
    /// Rationals are always reduced, so the same value built two ways compares equal.
    /// </summary>
    public bool Equals(Pi? other) => other is not null && Coefficient.Equals(other.Coefficient);

    public override bool Equals(object? obj) => obj is Pi other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Coefficient, Math.PI);
}
