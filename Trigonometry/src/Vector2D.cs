/*
 * A two-dimensional vector whose components are exact NumberSystem values, used both as a point
 * and as a direction. The operators, Dot, Cross, Lerp and Reflect stay exact, while distance,
 * angle and the double-valued trig methods convert to double at the end. The trig ratios treat the
 * vector as a point on a circle of its own length, so it need not be normalized. Zero denominators
 * give ±∞ or NaN in the double methods and Undefined or Infinity in the exact ones. Equality and
 * hashing compare simplified components.
 */
using System;
using System.Windows;
using NS = NumberSystem;

namespace Trigonometry;

public struct Vector2D : IEquatable<Vector2D>
{
    public static readonly Vector2D Zero = new Vector2D(NS.INumberSystem.Zero, NS.INumberSystem.Zero);
    /// <summary>
    /// One is (1, 1), not a unit vector; UnitX and UnitY are the axis directions.
    /// </summary>
    public static readonly Vector2D One = new Vector2D(NS.INumberSystem.One, NS.INumberSystem.One);
    public static readonly Vector2D UnitX = new Vector2D(NS.INumberSystem.One, NS.INumberSystem.Zero);
    public static readonly Vector2D UnitY = new Vector2D(NS.INumberSystem.Zero, NS.INumberSystem.One);

    public NS.INumberSystem X { get; set; }
    public NS.INumberSystem Y { get; set; }

    public Vector2D(NS.INumberSystem x, NS.INumberSystem y)
    {
        // Both components are required, and null is rejected here rather than at the first
        // arithmetic.
        X = x ?? throw new ArgumentNullException(nameof(x));
        Y = y ?? throw new ArgumentNullException(nameof(y));
    }
    /// <summary>
    /// This form puts the same value in both components, so x = 3 gives (3, 3).
    /// </summary>
    public Vector2D(NS.INumberSystem x) {
        X = x ?? throw new ArgumentNullException(nameof(x));
        Y = x;
    }
    /// <summary>
    /// The integers are converted to Rational before the null-checking constructor runs.
    /// </summary>
    public Vector2D(int x, int y) : this((NS.Rational)x, (NS.Rational)y) { }

    #region 연산자
    // 벡터 덧셈
    public static Vector2D operator +(Vector2D a, Vector2D b)
        => new Vector2D(a.X + b.X, a.Y + b.Y);

    // 벡터 뺄셈
    public static Vector2D operator -(Vector2D a, Vector2D b)
        => new Vector2D(a.X - b.X, a.Y - b.Y);

    // 벡터 부정 (반전)
    public static Vector2D operator -(Vector2D a)
        => new Vector2D(-a.X, -a.Y);


    // 벡터 × 스칼라
    public static Vector2D operator *(Vector2D a, NS.INumberSystem scalar)
        => new Vector2D(a.X * scalar, a.Y * scalar);
    public static Vector2D operator *(NS.INumberSystem scalar, Vector2D a)
        => a * scalar;

    // 벡터 × 스칼라 (int)
    public static Vector2D operator *(Vector2D a, int scalar)
        => new Vector2D(a.X * scalar, a.Y * scalar);
    public static Vector2D operator *(int scalar, Vector2D a)
        => a * scalar;

    // 벡터 × 벡터 (성분별 곱)
    public static Vector2D operator *(Vector2D a, Vector2D b)
        => new Vector2D(a.X * b.X, a.Y * b.Y);

    // 벡터 ÷ 스칼라
    public static Vector2D operator /(Vector2D a, NS.INumberSystem scalar)
        => new Vector2D(a.X / scalar, a.Y / scalar);

    // 벡터 ÷ 스칼라
    public static Vector2D operator /(Vector2D a, int scalar)
        => new Vector2D(a.X / scalar, a.Y / scalar);

    // 벡터 ÷ 벡터 (성분별 나눗셈)
    public static Vector2D operator /(Vector2D a, Vector2D b)
        => new Vector2D(a.X / b.X, a.Y / b.Y);


    // 동등 비교
    public static bool operator ==(Vector2D a, Vector2D b)
        => a.Equals(b);

    // 부등 비교
    public static bool operator !=(Vector2D a, Vector2D b)
        => !a.Equals(b);
    #endregion

    #region 내적 / 외적
    public static NS.INumberSystem Dot(Vector2D a, Vector2D b)
        => a.X * b.X + a.Y * b.Y;

    /// <summary>
    /// This is the z component of the 3D cross product: positive when b turns counterclockwise from
    /// a, e.g. Cross(UnitX, UnitY) = 1.
    /// </summary>
    public static NS.INumberSystem Cross(Vector2D a, Vector2D b)
        => a.X * b.Y - a.Y * b.X;
    #endregion

    #region 거리
    // 두 벡터(점) 사이의 거리
    public static double Distance(Vector2D a, Vector2D b)
        => Math.Sqrt((a - b).LengthSquaredAsDouble());

    // 두 벡터(점) 사이의 거리 제곱
    public static NS.INumberSystem DistanceSquared(Vector2D a, Vector2D b)
        => (a - b).LengthSquared();
    #endregion

    #region 보간 / 반사
    // 두 벡터(점) 사이 보간 (t ∈ [0, 1])
    public static Vector2D Lerp(Vector2D a, Vector2D b, NS.INumberSystem t)
        => a + (b - a) * t;

    // 법선(Normal) 벡터 기준 반사 벡터
    public static Vector2D Reflect(Vector2D vector, Vector2D normal)
    {
        // Computes v − 2(v·n)n, which is a true mirror image only when normal has length 1.
        // Example: v = (1, −1) and n = (0, 1) give dot −1 and result (1, 1).
        NS.INumberSystem dot = Dot(vector, normal);
        return vector - normal * (dot * 2);
    }
    #endregion

    #region 길이
    // 벡터의 길이 제곱 (근호 없이 정확하게)
    public NS.INumberSystem LengthSquared() => X * X + Y * Y;

    private double LengthSquaredAsDouble() => LengthSquared().ToDouble();

    // 벡터의 길이 (double 근사)
    public double LengthToDouble() => Math.Sqrt(LengthSquaredAsDouble());

    // 벡터의 길이 반환
    public NS.INumberSystem Length() => NS.Radical.Sqrt(LengthSquared());

    /// <summary>
    /// If Length throws NotSupportedException, this falls back to a Rational built from the double
    /// length, so Sin, Cos, Csc and Sec still get a number.
    /// </summary>
    private NS.INumberSystem LengthOrApproximation()
    {
        try
        {
            return Length();
        }
        catch (NotSupportedException)
        {
            return new NS.Rational(LengthToDouble());
        }
    }
    #endregion

    #region 정규화
    // 단위 벡터로 정규화 (길이가 0이면 Zero 반환)
    public Vector2D Normalize()
    {
        // A zero-length vector returns Zero instead of dividing by zero, e.g. (3, 4) gives (3/5,
        // 4/5). Unlike the double trig methods, this has no fallback if Length throws.
        NS.INumberSystem len = Length();
        return len.IsZero ? Zero : new Vector2D(X / len, Y / len);
    }
    #endregion

    #region 오버라이드
    // Equals / GetHashCode / ToString
    public bool Equals(Vector2D other)
        => X.Simplify().Equals(other.X.Simplify()) && Y.Simplify().Equals(other.Y.Simplify());
    public override bool Equals(object? obj)
        => obj is Vector2D v && Equals(v);
    /// <summary>
    /// Hashes the simplified components, as Equals compares them, so vectors that are equal after
    /// simplification hash alike.
    /// </summary>
    public override int GetHashCode()
        => HashCode.Combine(X.Simplify(), Y.Simplify());
    public override string ToString()
        => $"({X}, {Y})";
    #endregion

    #region 각도 / 사분면
    /// <summary>
    /// Atan2 returns values between −π and π, so points below the x-axis give negative angles, and
    /// the degree form keeps that sign.
    /// </summary>
    public double AngleWithXAxisRadians()
        => Math.Atan2(Y.ToDouble(), X.ToDouble());

    public double AngleWithXAxisDegrees()
        => AngleWithXAxisRadians() * (180.0 / Math.PI);

    public Quadrant GetQuadrant()
    {
        // The order matters: the origin test comes before the axis tests, and the axis tests come
        // before the sign tests, so a zero component never reaches them. The final return handles
        // positive X with negative Y.
        if (X.IsZero && Y.IsZero) return Quadrant.Origin;
        if (Y.IsZero) return Quadrant.OnXAxis;
        if (X.IsZero) return Quadrant.OnYAxis;

        if (X.IsPositive && Y.IsPositive) return Quadrant.First;
        if (X.IsNegative && Y.IsPositive) return Quadrant.Second;
        if (X.IsNegative && Y.IsNegative) return Quadrant.Third;
        return Quadrant.Fourth;
    }
    #endregion

    #region 삼각비
    /// <summary>
    /// Example: Tan of (0, 2) has a zero denominator and a positive numerator, so it gives +∞,
    /// while (0, 0) gives NaN.
    /// </summary>
    private static double DivideToInfinity(NS.INumberSystem numerator, NS.INumberSystem denominator)
    {
        if (!denominator.IsZero)
        {
            return (numerator / denominator).ToDouble();
        }

        if (numerator.IsPositive) return double.PositiveInfinity;
        if (numerator.IsNegative) return double.NegativeInfinity;
        return double.NaN;
    }

    // 근사값 (double): 분모가 0 인 경우에도
    // 예외 대신 ±∞ / NaN으로 돌려준다.
    public double Sin()
        => DivideToInfinity(Y, LengthOrApproximation());
    /// <summary>
    /// Dividing by the length, instead of assuming a unit vector, means (3, 4) gives cos 0.6 and
    /// sin 0.8.
    /// </summary>
    public double Cos()
        => DivideToInfinity(X, LengthOrApproximation());
    public double Tan()
        => DivideToInfinity(Y, X);
    public double Csc()
        => DivideToInfinity(LengthOrApproximation(), Y);
    public double Sec()
        => DivideToInfinity(LengthOrApproximation(), X);
    public double Cot()
        => DivideToInfinity(X, Y);


    // 정확한 값 = 부정수 타입 (INumberSystem)
    // 분모가 0 (정의되지 않음) 일 경우 NumberSystem.Undefined / Infinity 로 표현
    public static NS.INumberSystem DivideExact(NS.INumberSystem numerator, NS.INumberSystem denominator)
    {
        // The exact counterpart of DivideToInfinity: 0/0 maps to Undefined.Value, and a nonzero
        // numerator over zero maps to an Infinity with the numerator's sign.
        if (!denominator.IsZero) return numerator / denominator;

        if (numerator.IsZero) return NS.Undefined.Value; // 0/0
        return NS.Infinity.FromSign(numerator.IsPositive ? 1 : -1);
    }

    /// <summary>
    /// The exact ratios divide by Length without an approximation fallback, so (3, 4) gives sine
    /// 4/5.
    /// </summary>
    public NS.INumberSystem SinExact()
        => DivideExact(Y, Length());
    public NS.INumberSystem CosExact()
        => DivideExact(X, Length());
    public NS.INumberSystem TanExact()
        => DivideExact(Y, X);
    public NS.INumberSystem CscExact()
        => DivideExact(Length(), Y);
    public NS.INumberSystem SecExact()
        => DivideExact(Length(), X);
    public NS.INumberSystem CotExact()
        => DivideExact(X, Y);
    #endregion

    #region Point 변환
    /// <summary>
    /// Converts to a WPF Point by approximating each component as a double.
    /// </summary>
    public Point GetPointAsDoubleValue()
    {
        return new Point(
            X.ToDouble(),
            Y.ToDouble());
    }
    #endregion
}
