namespace NumberSystem;

/// <summary>
/// 정확한 값(유리수, 근호, π 배수, 무한대, 정의되지 않음)의 공통 인터페이스입니다.
/// 연산자는 실제 형식에 따라 NumberArithmetic이 나눠 처리하며,
/// 정확한 형태로 쓸 수 없는 결과(예: √2 + √3)는 NotSupportedException을 던집니다.
/// </summary>
public interface INumberSystem
{
    static INumberSystem Zero => Rational.Zero;
    static INumberSystem One => Rational.One;

    bool IsZero { get; }
    bool IsPositive { get; }
    bool IsNegative { get; }

    /// <summary>가장 간단한 형식으로 바꿉니다. 예: 0·π → 0, 2·√1 → 2</summary>
    INumberSystem Simplify();

    double ToDouble();

    string ToLaTeX();

    static INumberSystem operator +(INumberSystem a, INumberSystem b) => NumberArithmetic.Add(a, b);
    static INumberSystem operator -(INumberSystem a, INumberSystem b) => NumberArithmetic.Add(a, NumberArithmetic.Negate(b));
    static INumberSystem operator *(INumberSystem a, INumberSystem b) => NumberArithmetic.Multiply(a, b);
    static INumberSystem operator /(INumberSystem a, INumberSystem b) => NumberArithmetic.Divide(a, b);
    static INumberSystem operator *(INumberSystem a, int b) => NumberArithmetic.Multiply(a, new Rational(b));
    static INumberSystem operator /(INumberSystem a, int b) => NumberArithmetic.Divide(a, new Rational(b));
    static INumberSystem operator -(INumberSystem a) => NumberArithmetic.Negate(a);
}
