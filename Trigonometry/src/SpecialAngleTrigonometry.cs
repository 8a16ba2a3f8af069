/*
 * Classifies an angle given as a rational multiple of π as one of the sixteen 0°–330° angles that
 * are multiples of 30° or 45°, and for those holds the exact cosine and sine as
 * coefficient-times-square-root pairs. The constructor does all the work once. It normalizes the
 * coefficient and converts it to degrees. It rejects non-integer, non-15° and 15°/75°-family
 * angles by setting a Validity code and message. Otherwise it takes a reference angle's values and
 * rotates them by the 90° block. Every trig getter calls EnsureValid first, so an invalid instance
 * supports only Validity, ErrorMessage, ToString and SaveResult. Sine and cosine are read from the
 * stored unit vector, while tan, csc, sec and cot divide the stored surd pairs.
 */
namespace Trigonometry;

using System;
using System.Collections.Generic;
using NS = NumberSystem;

public sealed class SpecialAngleTrigonometry
{
    // 내부 표현: radical 기본형인 Surd(a·√b)를 재사용
    private readonly record struct Surd(NS.Rational Coef, int Radicand);

    // ---------------------------------------------
    // 필드 / 속성
    // ---------------------------------------------
    private readonly Vector2D _unitVector;
    /// <summary>
    /// These are assigned only on the valid path; on the rejecting paths they keep their default
    /// values, which is why every reader goes through EnsureValid.
    /// </summary>
    private readonly Surd _sin;
    private readonly Surd _cos;

    private static readonly Surd SurdOne = new Surd { Coef = NS.Rational.One, Radicand = 1 };
    /// <summary>
    /// The sixteen degree values the constructor accepts, in ascending order; AllSpecialAngles
    /// builds one instance per entry.
    /// </summary>
    private static readonly long[] AllSpecialDegrees =
    {
        0,  30,  45,  60,  90,  120, 135, 150,
        180, 210, 225, 240, 270, 300, 315, 330
    };

    public NS.Rational PiCoefficient { get; }
    public NS.Rational NormalizedPiCoefficient { get; }

    /// <summary>0 ≤ θ &lt; 360 으로 정규화된 도(degree)</summary>
    public int NormalizedDegree { get; }

    /// <summary>0 / 30 / 45 / 60 / −1</summary>
    public int ReferenceDegree { get; }

    /// <summary>0:1사분면, 1:2사분면, 2:3사분면, 3:4사분면, −1:판별불가</summary>
    public int QuadrantIndex { get; }

    public SpecialAngleValidity Validity { get; }
    public string ErrorMessage { get; }

    public bool IsValid => Validity == SpecialAngleValidity.Valid;

    public Vector2D UnitVector
    {
        get
        {
            EnsureValid();
            return _unitVector;
        }
    }

    public SpecialAngleTrigonometry(NS.Rational piCoefficient)
    {
        PiCoefficient = piCoefficient
            ?? throw new ArgumentNullException(nameof(piCoefficient));
        // These are the defaults that the early returns below leave in place. ReferenceDegree and
        // QuadrantIndex stay −1 and the vector stays Zero, and NormalizedDegree stays 0 when the
        // degree is not an integer.
        ReferenceDegree = -1;
        QuadrantIndex = -1;
        NormalizedDegree = 0;
        _unitVector = Vector2D.Zero;

        // 1) 0 ≤ θ < 360° 범위로 정규화
        NormalizedPiCoefficient = Angle.NormalizeRadianPi(piCoefficient);
        // Example: a normalized coefficient of 2/3 gives 120 degrees.
        NS.Rational normalizedDegree = NormalizedPiCoefficient * new NS.Rational(180);

        // 2) 정수 도(degree)인지 확인
        if (!normalizedDegree.IsZero && !normalizedDegree.IsInteger)
        {
            Validity = SpecialAngleValidity.NotIntegerDegree;
            ErrorMessage = "도(degree) 값이 정수가 아니므로 특수각이 아닙니다.";
            return;
        }
        // Zero is let through the integer test explicitly, and by here the value is whole, so its
        // signed numerator is the degree itself, e.g. 120.
        int degreeInt = (int)normalizedDegree.SignedNumerator;
        NormalizedDegree = degreeInt;

        // 3) 15°의 배수인지 확인
        if (degreeInt % 15 != 0)
        {
            Validity = SpecialAngleValidity.NotMultipleOfFifteen;
            ErrorMessage = "15°의 배수가 아니므로 특수각이 아닙니다.";
            return;
        }

        int multiple = degreeInt / 15;   // 0..23

        // 4) 6으로 나눈 나머지가 1, 5 이면 참조각 집합에 없음
        //    (15°, 75°, 105°, 195°, ... 계열)
        int mod6 = multiple % 6;
        // Within each 90° block the six 15° steps have remainders 0 to 5; remainders 1 and 5 are
        // 15° and 75°, which have no entry in the reference table. Example: 105° gives multiple 7,
        // remainder 1, rejected.
        if (mod6 == 1 || mod6 == 5)
        {
            Validity = SpecialAngleValidity.NotInReferenceAngleSet;
            ErrorMessage = "0°/30°/45°/60°/90° 참조각 집합에 속하지 않는 각입니다. (예: 15°, 75°, 105°...)";
            return;
        }

        // 5) 참조각(0°/30°/45°/60°) 산출
        int referenceDegree = mod6 * 15;
        // The quotient by 6 is the 90° block 0..3, and axis angles sit at a block's start.
        // Remainders 0, 2, 3 and 4 map to reference 0, 30, 45 and 60. Example 120°: multiple 8,
        // block 1, reference 30.
        int quadrant = multiple / 6;

        ReferenceDegree = referenceDegree;
        QuadrantIndex = quadrant;
        Validity = SpecialAngleValidity.Valid;
        ErrorMessage = string.Empty;

        // 6) 참조각의 cos/sin 가져오기
        GetReferenceValues(referenceDegree, out Surd cosRef, out Surd sinRef);

        // 7) 사분면에 따른 부호 조정
        Surd cosValue;
        Surd sinValue;

        // Each quarter turn swaps or negates the reference pair. Example 120°: block 1 gives cos =
        // −sin30° = −1/2 and sin = cos30° = √3/2. At 90° the cosine is a negated zero coefficient,
        // which later code tests with IsZero.
        switch (quadrant)
        {
            case 0: // 0° ~ 90°
                cosValue = cosRef;
                sinValue = sinRef;
                break;
            case 1: // 90° ~ 180° : (−sin, cos)
                cosValue = NegateSurd(sinRef);
                sinValue = cosRef;
                break;
            case 2: // 180° ~ 270° : (−cos, −sin)
                cosValue = NegateSurd(cosRef);
                sinValue = NegateSurd(sinRef);
                break;
            default: // 270° ~ 360° : (sin, −cos)
                cosValue = sinRef;
                sinValue = NegateSurd(cosRef);
                break;
        }

        _cos = cosValue;
        _sin = sinValue;

        // 단위벡터: (cosθ, sinθ)
        _unitVector = new Vector2D(ToNumber(cosValue), ToNumber(sinValue));
    }

    // ---------------------------------------------
    // 생성 헬퍼
    // ---------------------------------------------
    /// <summary>도(degree)로 생성</summary>
    public static SpecialAngleTrigonometry FromDegree(long degree)
        => FromDegree(new NS.Rational(degree));

    /// <summary>
    /// Degrees become a π coefficient by dividing by 180, so 60 gives 1/3.
    /// </summary>
    public static SpecialAngleTrigonometry FromDegree(NS.Rational degree)
        => new SpecialAngleTrigonometry(degree / new NS.Rational(180));

    /// <summary>π 계수(numerator/denominator)로 생성. ex) FromRadianPiCoefficient(1,3) → π/3 (60°)</summary>
    public static SpecialAngleTrigonometry FromRadianPiCoefficient(long numerator, long denominator)
        => new SpecialAngleTrigonometry(new NS.Rational(numerator, denominator));

    // ---------------------------------------------
    // 삼각비 (정확한 값: 근호 형태 / 부정수 INumberSystem 표현)
    // ---------------------------------------------
    public NS.INumberSystem SinExact
    {
        // The exact sine and cosine are the unit vector's components, already collapsed by
        // ToNumber.
        get { EnsureValid(); return _unitVector.Y; }
    }

    public NS.INumberSystem CosExact
    {
        get { EnsureValid(); return _unitVector.X; }
    }

    /// <summary>
    /// tan(θ) = sinθ / cosθ.
    /// cosθ = 0 인 경우(90°, 270°) NumberSystem 의 Infinity 로 표현한다.
    /// </summary>
    public NS.INumberSystem TanExact
    {
        get
        {
            EnsureValid();
            // Dividing the stored surds lets DivideSurd rationalize the result, e.g. 30° gives
            // √3/3 rather than a quotient of radicals.
            return DivideSurd(_sin, _cos);
        }
    }

    public NS.INumberSystem CscExact
    {
        // At 0° and 180° the sine coefficient is zero, so csc becomes an Infinity signed by the
        // numerator 1, which is positive.
        get { EnsureValid(); return DivideSurd(SurdOne, _sin); }
    }

    public NS.INumberSystem SecExact
    {
        get { EnsureValid(); return DivideSurd(SurdOne, _cos); }
    }

    public NS.INumberSystem CotExact
    {
        // At 90° and 270° the zero cosine short-circuits to Rational.Zero before any radicands are
        // combined.
        get { EnsureValid(); return DivideSurd(_cos, _sin); }
    }

    // ---------------------------------------------
    // 삼각비 (근사 값: double, 그래프/수치 비교용)
    // ---------------------------------------------
    public double SinApprox { get { EnsureValid(); return _unitVector.Y.ToDouble(); } }
    public double CosApprox { get { EnsureValid(); return _unitVector.X.ToDouble(); } }
    /// <summary>
    /// This uses the vector's double ratio, which returns ±∞ rather than throwing when the cosine
    /// is zero.
    /// </summary>
    public double TanApprox { get { EnsureValid(); return _unitVector.Tan(); } }

    // ---------------------------------------------
    // 단위 벡터 기반 추가 판단
    // ---------------------------------------------
    public Quadrant PointQuadrant
    {
        // The classification uses the exact signs of cos and sin, so axis angles such as 90°
        // report OnYAxis rather than a numbered quadrant.
        get { EnsureValid(); return _unitVector.GetQuadrant(); }
    }

    /// <summary>
    /// Throws with the stored ErrorMessage so that callers see why the angle was rejected.
    /// </summary>
    private void EnsureValid()
    {
        if (!IsValid)
        {
            throw new InvalidOperationException(ErrorMessage);
        }
    }

    // 참조각별 (cos, sin) 표현
    private static void GetReferenceValues(int referenceDegree, out Surd cosRef, out Surd sinRef)
    {
        NS.Rational half = new NS.Rational(1, 2); // 1/2

        // Every non-zero entry has coefficient 1/2; since sin r = cos(90°−r), the 30° and 60° rows
        // are swapped copies of each other.
        switch (referenceDegree)
        {
            case 0:
                cosRef = SurdOne;                                                             // 1
                sinRef = new Surd { Coef = NS.Rational.Zero, Radicand = 1 };                  // 0
                break;
            case 30:
                cosRef = new Surd { Coef = half, Radicand = 3 };        // √3/2
                sinRef = new Surd { Coef = half, Radicand = 1 };        // 1/2
                break;
            case 45:
                cosRef = new Surd { Coef = half, Radicand = 2 };        // √2/2
                sinRef = new Surd { Coef = half, Radicand = 2 };        // √2/2
                break;
            case 60:
                cosRef = new Surd { Coef = half, Radicand = 1 };        // 1/2
                sinRef = new Surd { Coef = half, Radicand = 3 };        // √3/2
                break;
            default:
                // 이 경로로는 올 수 없다(mod6 검사에서 걸러짐).
                throw new ArgumentOutOfRangeException(nameof(referenceDegree));
        }
    }

    /// <summary>
    /// Only the coefficient changes sign; the radicand stays as it was.
    /// </summary>
    private static Surd NegateSurd(Surd value)
        => new Surd { Coef = -value.Coef, Radicand = value.Radicand };

    /// <summary>
    /// Reduces a surd to the simplest number. A zero coefficient gives Rational.Zero, radicand 1
    /// gives the plain rational, and anything else gives the coefficient times a Radical over the
    /// radicand.
    /// </summary>
    private static NS.INumberSystem ToNumber(Surd value)
    {
        if (value.Coef.IsZero) return NS.Rational.Zero;
        if (value.Radicand == 1) return value.Coef;
        return value.Coef * new NS.Radical(2, value.Radicand);
    }

    private static NS.INumberSystem DivideSurd(Surd numerator, Surd denominator)
    {
        // Zero denominators are handled first: 0/0 gives Undefined, and any other numerator gives
        // an Infinity carrying the numerator's sign.
        if (denominator.Coef.IsZero)
        {
            if (numerator.Coef.IsZero) return NS.Undefined.Value; // 0/0
            return NS.Infinity.FromSign(numerator.Coef.IsPositive ? 1 : -1);
        }
        if (numerator.Coef.IsZero) return NS.Rational.Zero;

        // Worked example, tan 30°: (1/2·√1)/(1/2·√3) has radicand product 3, which splits to 1·√3,
        // and combined = (1/2)/(1/2)·1/3 = 1/3, so the result is √3/3. For 45° the product 4
        // splits to 2·√1, and the result is the plain rational 1.
        SplitSquare(numerator.Radicand * denominator.Radicand, out int outside, out int inside);

        // (a·√r1) / (c·√r2) = (a/c)·√(r1·r2)/r2 로 유리화해서
        // Outside·√Inside 꼴로 만든다.
        NS.Rational combined = (numerator.Coef / denominator.Coef) * (NS.Rational)outside / (NS.Rational)denominator.Radicand;
        return ToNumber(new Surd { Coef = combined, Radicand = inside });
    }

    /// <summary>
    /// Pulls every square factor out of n by trial division, leaving n = outside²·inside. Example
    /// 12: 4 divides once, giving outside 2 and inside 3, and the loop bound shrinks along with
    /// inside.
    /// </summary>
    private static void SplitSquare(int n, out int outside, out int inside)
    {
        outside = 1;
        inside = n;
        for (int i = 2; i * i <= inside; i++)
        {
            while (inside % (i * i) == 0)
            {
                outside *= i;
                inside /= (i * i);
            }
        }
    }

    // ---------------------------------------------
    // 정적: 모든 특수각 한눈에
    // ---------------------------------------------
    public static IReadOnlyList<SpecialAngleTrigonometry> AllSpecialAngles()
    {
        // Builds a new list in table order on each call.
        List<SpecialAngleTrigonometry> result = new List<SpecialAngleTrigonometry>(AllSpecialDegrees.Length);
        foreach (long d in AllSpecialDegrees)
        {
            result.Add(FromDegree(d));
        }
        return result;
    }

    public override string ToString()
    {
        if (!IsValid)
        {
            // Invalid instances are formatted from Validity and ErrorMessage only, because the
            // trig getters would throw.
            return $"[특수각 아님: {Validity}] {ErrorMessage}";
        }
        return $"{NormalizedDegree}° (참조각 {ReferenceDegree}°) → cos={CosExact}, sin={SinExact}, 위치={PointQuadrant}";
    }

    /// <summary>판별/삼각비 결과를 문자열로 반환</summary>
    public string SaveResult()
    {
        if (!IsValid)
        {
            return $"[판별 실패: {Validity}] {ErrorMessage}";
        }

        // The interval comes from QuadrantIndex, e.g. index 1 prints [90°, 180°); csc, sec and cot
        // print only their exact forms.
        return $"각도 : {NormalizedDegree}°  (π 계수 = {NormalizedPiCoefficient})\n" +
               $"참조각 : {ReferenceDegree}°,  구간 : [{QuadrantIndex * 90}°, {QuadrantIndex * 90 + 90}°)\n" +
               $"sin = {SinExact}   (≈ {SinApprox:F6})\n" +
               $"cos = {CosExact}   (≈ {CosApprox:F6})\n" +
               $"tan = {TanExact}   (≈ {TanApprox:F6})\n" +
               $"csc = {CscExact}\n" +
               $"sec = {SecExact}\n" +
               $"cot = {CotExact}";
    }

    /// <summary>콘솔에 결과 출력</summary>
    public void PrintResult()
    {
        Console.WriteLine(SaveResult());
    }
}
