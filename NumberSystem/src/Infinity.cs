namespace NumberSystem;

/// <summary>
/// ±∞ (예: tan 90° = 1/0). 사칙연산에는 쓸 수 없습니다.
/// </summary>
public sealed class Infinity : INumberSystem, IEquatable<Infinity>
{
    /// <summary>
    /// Only these two instances ever exist. FromSign always returns one of them.
    /// </summary>
    private static readonly Infinity Positive = new Infinity(1);
    private static readonly Infinity Negative = new Infinity(-1);

    /// <summary>1 또는 -1.</summary>
    public int Sign { get; }

    private Infinity(int sign) => Sign = sign;

    /// <summary>sign의 부호를 따르는 무한대. 0 이상이면 +∞입니다.</summary>
    public static Infinity FromSign(int sign) => sign < 0 ? Negative : Positive;

    public bool IsZero => false;
    public bool IsPositive => Sign > 0;
    public bool IsNegative => Sign < 0;

    public INumberSystem Simplify() => this;

    public double ToDouble() => Sign > 0 ? double.PositiveInfinity : double.NegativeInfinity;

    public string ToLaTeX() => Sign > 0 ? "\\infty" : "-\\infty";

    public override string ToString() => Sign > 0 ? "∞" : "-∞";

    public bool Equals(Infinity? other) => other is not null && Sign == other.Sign;

    public override bool Equals(object? obj) => obj is Infinity other && Equals(other);

    /// <summary>
    /// The hash is the sign alone, which matches Equals comparing only Sign.
    /// </summary>
    public override int GetHashCode() => Sign;
}

/// <summary>
/// 정의되지 않는 값 (예: 0/0). 사칙연산에는 쓸 수 없습니다.
/// </summary>
public sealed class Undefined : INumberSystem
{
    /// <summary>
    /// This is the only instance, since the constructor is private. Without an Equals override,
    /// reference equality is enough.
    /// </summary>
    public static readonly Undefined Value = new Undefined();

    private Undefined() { }

    public bool IsZero => false;
    public bool IsPositive => false;
    public bool IsNegative => false;

    public INumberSystem Simplify() => this;

    public double ToDouble() => double.NaN;

    public string ToLaTeX() => "\\mathrm{undefined}";

    public override string ToString() => "undefined";
}
