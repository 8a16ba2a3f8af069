using NumberSystem;
using System;
using System.Numerics;

namespace Trigonometry
{
    /// <summary>
    /// 각도(Angle)의 정규화와 순환 분해를 제공합니다.
    ///
    /// 지원하는 각도 단위:
    /// Degree : 디그리(°)
    /// Radian : 라디안 원본 값
    /// PiRadian : Rational 계수를 사용한 라디안 표현
    ///
    /// 예:
    /// PiRadian 계수 5/2는 다음 형태의 원본 값에 해당합니다.
    ///
    /// 5π/2
    ///
    /// 이 값은 2π의 순환을 포함하므로 다음과 같이 정규화됩니다.
    ///
    /// 5π/2 = 2π + π/2
    /// </summary>
    public static class Angle
    {
        #region ========================= 상수 =========================

        // Decompose 계산에서 사용하는 기본 주기 상수입니다.
        // PI, 2π, 360 등을 매번 다시 계산하지 않도록 분리해두었습니다.
        private const decimal PI = 3.141592653589793238462643383m;
        /// <summary>
        /// Decimal approximations of π and 2π to 28 digits. Every Radian result below inherits
        /// their rounding, so Radian normalization is close to exact but not exact.
        /// </summary>
        private const decimal TWO_PI = 6.283185307179586476925286766m;
        private const decimal DEGREE_CYCLE = 360m;

        // 특수각으로 인정하는 Degree 값 목록입니다.
        private static readonly int[] SpecialDegrees =
        {
            0, 30, 45, 60, 90, 120, 135, 150,
            180, 210, 225, 240, 270, 300, 315, 330
        };

        #endregion

        #region ========================= Normalize Decompose =========================

        /// <summary>
        /// Degree 각도를 0 이상 360 미만 범위로 정규화합니다.
        ///
        /// 양수와 음수 모두 정규화 가능합니다.
        ///
        /// 예:
        /// 450 -> 90
        /// -90 -> 270
        /// </summary>
        public static decimal NormalizeDegree(decimal degree)
        {
            // decimal % keeps the dividend's sign, so -90 % 360 is -90 and the correction below
            // turns it into 270. 450 % 360 is 90 with no correction.
            decimal normalized = degree % DEGREE_CYCLE;

            // 음수일 경우 360을 더해 범위를 맞춥니다.
            if (normalized < 0m)
                normalized += DEGREE_CYCLE;

            return normalized;
        }

        /// <summary>
        /// Degree를 순환값과 나머지로 분해합니다.
        /// 
        /// C# decimal은 -79 / 5가 -15.8 같은 소수 나눗셈입니다.
        /// 따라서 cycleCount를 구할 때 Math.Floor(degree / cycle)를 사용합니다.
        ///
        /// degree = 360 * cycleCount + remainder
        ///
        /// 예:
        /// 450 -> cycle 1, remainder 90
        /// -30 -> cycle -1, remainder 330
        /// </summary>
        public static AngleDegreeResult DecomposeDegree(decimal degree)
        {
            // The remainder comes from NormalizeDegree and the count comes from Floor separately.
            // Together they satisfy degree = 360 × count + remainder. Example: -30 gives
            // Floor(-0.0833…) = -1 and remainder 330, and -30 = 360 × (-1) + 330.
            decimal normalized = NormalizeDegree(degree);

            // 정수 나눗셈 의미로 순환 횟수를 구합니다.
            // degree = 360 * cycleCount + remainder 가 성립하도록 Floor를 사용합니다.
            decimal cycleCount = Math.Floor(degree / DEGREE_CYCLE);

            // The cast to long throws OverflowException when the cycle count lies outside the long
            // range.
            return new AngleDegreeResult(
                degree,
                (long)cycleCount,
                normalized
            );
        }


        /// <summary>
        /// Rational 계수 기반 PiRadian을 0 이상 2π 미만 범위로 정규화합니다.
        ///
        /// radian = coefficient × π 형태를 가정합니다.
        ///
        /// 예:
        /// 5/2 -> 1/2
        /// -1/2 -> 3/2
        /// </summary>
        public static Rational NormalizeRadianPi(Rational coefficient)
        {
            if (coefficient is null)
                throw new ArgumentNullException(nameof(coefficient));

            // The modulo below runs on numerator over 2 × denominator, so π never enters the
            // arithmetic. This needs the sign on the numerator and a positive denominator.
            // Example: 5/2 gives 5 % 4 = 1, so 1/2. -1/2 gives -1 % 4 = -1, corrected to 3, so
            // 3/2.
            BigInteger numerator = coefficient.SignedNumerator;
            BigInteger denominator = coefficient.Denominator;

            // coefficient × π에서 2π까지의 핵심은 계수가 [0, 2)라는 점이다.
            // 즉 계수 범위에서는 modulo 2만 수행하고 π 자체는 유지한다.
            BigInteger twoDenominator = 2 * denominator;
            BigInteger normalizedNumerator = numerator % twoDenominator;

            // C#의 % 연산은 음수일 수 있으므로 0 이상 2π 미만 범위로 보정
            if (normalizedNumerator.Sign < 0)
                normalizedNumerator += twoDenominator;

            return new Rational(normalizedNumerator, denominator);
        }

        /// <summary>
        /// Rational 계수 기반 PiRadian을 순환값과 나머지로 분해합니다.
        ///
        /// radian = 2π × cycleCount + remainder
        ///
        /// 예:
        /// 5/2 -> cycle 1, remainder 1/2
        /// -1/2 -> cycle -1, remainder 3/2
        /// </summary>
        public static AngleRadianPiResult DecomposeRadianPi(Rational coefficient)
        {
            Rational normalizedCoefficient =
                NormalizeRadianPi(coefficient);

            // The coefficient minus its normalized form is always a whole multiple of 2, so this
            // quotient is an integer. Example: (5/2 - 1/2) / 2 = 1 and (-1/2 - 3/2) / 2 = -1.
            Rational cycleCount =
                (coefficient - normalizedCoefficient) /
                new Rational(2);

            // Reading the numerator as the count requires the quotient to have denominator 1. The
            // cast to long throws OverflowException beyond the long range.
            return new AngleRadianPiResult(
                coefficient,
                (long)cycleCount.SignedNumerator,
                normalizedCoefficient
            );
        }

        
        /// <summary>
        /// Radian 원본 값을 0 이상 360도 상당(2π) 미만 범위로 정규화합니다.
        /// </summary>
        public static decimal NormalizeRadian(decimal radian)
        {
            // Same sign rule as NormalizeDegree: -π/2 becomes about 3π/2. The result is only as
            // precise as TWO_PI.
            decimal normalized = radian % TWO_PI;

            // 음수 라디안 보정
            if (normalized < 0m)
                normalized += TWO_PI;

            return normalized;
        }

        /// <summary>
        /// Radian 원본 값을 2π 순환값과 나머지로 분해합니다.
        /// 
        /// C# double/decimal나눗셈에는 정수 나눗셈 의미가 없으므로 Floor로 보정합니다.
        /// </summary>
        public static AngleRadianResult DecomposeRadian(decimal radian)
        {
            // Floor of the decimal quotient can come out one too high when the division rounds up
            // to a whole number. The remainder check below then steps the count back so the
            // remainder is not negative.
            decimal floored = Math.Floor(radian / TWO_PI);
            // Throws OverflowException when the cycle count exceeds the long range.
            long cycleCount = (long)floored;
            decimal remainder = radian - (cycleCount * TWO_PI);
            if (remainder < 0m)
            {
                cycleCount -= 1;
                remainder += TWO_PI;
            }

            return new AngleRadianResult(
                radian,
                cycleCount,
                remainder
            );
        }

        #endregion

        #region ========================= Convert =========================

        /// <summary>
        /// Degree를 Radian으로 변환합니다.
        /// </summary>
        public static decimal DegreeToRadian(decimal degree)
            => degree * PI / 180m;

        /// <summary>
        /// Radian을 Degree로 변환합니다.
        /// </summary>
        public static decimal RadianToDegree(decimal radian)
            => radian * 180m / PI;

        /// <summary>
        /// PiRadian(Rational 계수)를 Radian으로 변환합니다.
        /// </summary>
        public static decimal RadianPiToRadian(Rational coefficient)
            => coefficient.ToDecimal() * PI;

        /// <summary>
        /// Radian을 PiRadian(Rational 계수)로 변환합니다.
        /// </summary>
        public static Rational RadianToRadianPi(decimal radian)
        {
            // The quotient is rounded to decimal precision, so it is recovered by a bounded
            // denominator search rather than taken as exact. Example: an input of PI / 3 gives a
            // quotient near 0.333…, which the search maps to 1/3.
            decimal coefficient = radian / PI;
            return DecimalToRational(coefficient);
        }


        /// <summary>
        /// Degree특수각을 Rational 계수의 RadianPi로 변환합니다.
        /// </summary>
        public static Rational DegreeToRadianPiSpecial(decimal degree)
        {
            decimal normalized = NormalizeDegree(degree);

            // Fractional degrees are rejected before the int cast, which would otherwise truncate
            // 30.5 to the special angle 30.
            if (normalized != Math.Truncate(normalized))
                throw new InvalidOperationException($"{degree}°는 특수각이 아닙니다.");

            int specialDegree = (int)normalized;

            // Each coefficient is degree / 180 in lowest terms, e.g. 135 → 3/4. The cases must
            // stay in step with SpecialDegrees, which IsSpecialAngle checks.
            return specialDegree switch
            {
                0 => new Rational(0),
                30 => new Rational(1, 6),
                45 => new Rational(1, 4),
                60 => new Rational(1, 3),
                90 => new Rational(1, 2),
                120 => new Rational(2, 3),
                135 => new Rational(3, 4),
                150 => new Rational(5, 6),
                180 => new Rational(1),
                210 => new Rational(7, 6),
                225 => new Rational(5, 4),
                240 => new Rational(4, 3),
                270 => new Rational(3, 2),
                300 => new Rational(5, 3),
                315 => new Rational(7, 4),
                330 => new Rational(11, 6),
                _ => throw new InvalidOperationException($"{degree}°는 특수각이 아닙니다.")
            };
        }

        /// <summary>
        /// Degree/PiRadian 특수각 변환을 시도합니다.
        /// </summary>
        public static bool TryDegreeToRadianPiSpecial(decimal degree, out Rational coefficient)
        {
            // Checking first means DegreeToRadianPiSpecial, which throws for non-special angles,
            // is only reached with an angle it accepts.
            if (!IsSpecialAngle(degree))
            {
                // On failure the out value is zero, which is also the coefficient of 0°, so the
                // return value must be checked.
                coefficient = Rational.Zero;
                return false;
            }

            coefficient = DegreeToRadianPiSpecial(degree);
            return true;
        }

        /// <summary>
        /// PiRadian 계수를 Degree 특수각으로 변환을 시도합니다.
        ///
        /// 예:
        /// 0.25 -> 45
        /// 2/3 -> 120
        /// </summary>
        public static bool TryRadianPiToDegreeSpecial(Rational coefficient, out decimal degree)
        {
            Rational normalized = NormalizeRadianPi(coefficient);
            // normalized lies in [0, 2), so scaled lies in [0, 360) and fits an int once it is
            // whole. Example: 2/3 → 120, while 1/7 → 180/7, which is rejected.
            Rational scaled = normalized * new Rational(180);

            if (!scaled.IsZero && !scaled.IsInteger)
            {
                degree = default;
                return false;
            }

            // Taking the numerator as the degree value holds only because scaled is whole here,
            // i.e. has denominator 1.
            int candidate = (int)scaled.SignedNumerator;

            // Whole degrees that are not in the table, such as 10, are rejected here.
            if (Array.IndexOf(SpecialDegrees, candidate) < 0)
            {
                degree = default;
                return false;
            }

            degree = candidate;
            return true;
        }


        /// <summary>
        /// 지정한 각도가 special각인지 확인합니다.
        /// </summary>
        public static bool IsSpecialAngle(decimal degree)
        {
            // Uses the same normalization and whole-number test as DegreeToRadianPiSpecial, so the
            // two agree on which angles are special. -30 counts as special because it normalizes
            // to 330.
            decimal normalized = NormalizeDegree(degree);

            if (normalized != Math.Truncate(normalized))
                return false;

            return Array.IndexOf(SpecialDegrees, (int)normalized) >= 0;
        }

        /// <summary>
        /// PiRadian 계수가 Degree 특수각과 대응되는지 확인합니다.
        /// </summary>
        public static bool IsSpecialAngle(Rational coefficient)
        {
            return TryRadianPiToDegreeSpecial(coefficient, out _);
        }

        /// <summary>
        /// Degree 각도를 special각 trigonometry로 감쌉니다.
        /// </summary>
        public static SpecialAngleTrigonometry ToSpecialAngle(decimal degree)
        {
            // The degree is normalized before wrapping, while the Rational overload passes its
            // coefficient through unchanged.
            return SpecialAngleTrigonometry.FromDegree(new Rational(NormalizeDegree(degree)));
        }

        /// <summary>
        /// PiRadian 계수를 special각 trigonometry로 감쌉니다.
        /// </summary>
        public static SpecialAngleTrigonometry ToSpecialAngle(Rational coefficient)
        {
            return new SpecialAngleTrigonometry(coefficient);
        }

        #endregion

        #region ========================= ToString =========================

        /// <summary>
        /// Degree 분해 결과를 문자열로 반환합니다.
        /// </summary>
        public static string ToStringDegree(decimal degree)
        {
            var result = DecomposeDegree(degree);

            // Example: -30 → "-30 = 360 × -1 + 330".
            return $"{FormatDecimal(result.Original)} = " +
                   $"360 × {result.CycleCount} + {FormatDecimal(result.Remainder)}";
        }

        /// <summary>
        /// Radian 분해 결과를 문자열로 반환합니다.
        /// </summary>
        public static string ToStringRadian(decimal radian)
        {
            var result = DecomposeRadian(radian);

            // A zero remainder drops the "+ 0" term.
            if (result.Remainder == 0m)
                return $"{FormatDecimal(result.Original)} = " +
                       $"2π × {result.CycleCount}";

            return $"{FormatDecimal(result.Original)} = " +
                   $"2π × {result.CycleCount} + {FormatDecimal(result.Remainder)}";
        }

        /// <summary>
        /// PiRadian 분해 결과를 문자열로 반환합니다.
        /// </summary>
        public static string ToStringRadianPi(Rational coefficient)
        {
            var result = DecomposeRadianPi(coefficient);
            // The original is formatted from the caller's coefficient, not the normalized one.
            // Example: 5/2 → "5π/2 = 2π × 1 + π/2".
            string originalText = FormatPiMultiple(coefficient);
            string remainderText = FormatPiMultiple(result.Remainder);

            if (result.Remainder.IsZero)
                return $"{originalText} = " +
                       $"2π × {result.CycleCount}";

            return $"{originalText} = " +
                   $"2π × {result.CycleCount} + {remainderText}";
        }

        /// <summary>
        /// Degree 분해 결과를 LaTeX 문자열로 반환합니다.
        /// </summary>
        public static string ToLaTeXDegree(decimal degree)
        {
            var result = DecomposeDegree(degree);

            // Doubled braces escape the interpolation, so the output holds ^{\circ}. Example: -30
            // → -30^{\circ} = 360^{\circ} \times (-1) + 330^{\circ}.
            return $"{FormatDecimal(result.Original)}^{{\\circ}} = 360^{{\\circ}} \\times {FormatCycleLaTeX(result.CycleCount)} + {FormatDecimal(result.Remainder)}^{{\\circ}}";
        }

        /// <summary>
        /// Radian 분해 결과를 LaTeX 문자열로 반환합니다.
        /// </summary>
        public static string ToLaTeXRadian(decimal radian)
        {
            var result = DecomposeRadian(radian);

            if (result.Remainder == 0m)
                return FormatDecimal(result.Original)
                    + " = 2\\pi \\times "
                    + FormatCycleLaTeX(result.CycleCount);

            return $"{FormatDecimal(result.Original)} = 2\\pi \\times "
                 + $"{FormatCycleLaTeX(result.CycleCount)} + {FormatDecimal(result.Remainder)}";
        }

        /// <summary>
        /// PiRadian 분해 결과를 LaTeX 문자열로 반환합니다.
        /// </summary>
        public static string ToLaTeXRadianPi(Rational coefficient)
        {
            var result = DecomposeRadianPi(coefficient);
            string originalText = ToLaTeXPiMultiple(coefficient);

            if (result.Remainder.IsZero)
                return originalText
                    + " = 2\\pi \\times "
                    + FormatCycleLaTeX(result.CycleCount);

            return $"{originalText} = 2\\pi \\times "
                 + $"{FormatCycleLaTeX(result.CycleCount)} + {ToLaTeXPiMultiple(result.Remainder)}";
        }

        /// <summary>
        /// coefficient × π 형태를 LaTeX 문자열로 변환합니다.
        /// NumberSystem.Rational은 π 기호를 내부 표현으로 갖지 않으므로 부호와 분모만 분리해서 보정한다.
        /// </summary>
        public static string ToLaTeXPiMultiple(Rational coefficient)
        {
            if (coefficient is null)
                throw new ArgumentNullException(nameof(coefficient));

            if (coefficient.IsZero)
                return "0";

            // Sign and magnitude are printed separately. Example: -3/4 → -\frac{3\pi}{4}, and -1/2
            // → -\frac{\pi}{2}.
            string sign = coefficient.IsNegative ? "-" : "";

            BigInteger numerator = coefficient.Numerator;
            BigInteger denominator = coefficient.Denominator;

            // A numerator of 1 prints \pi rather than 1\pi.
            string numText =
                numerator.IsOne
                    ? "\\pi"
                    : numerator + "\\pi";

            if (denominator.IsOne)
                return sign + numText;

            return sign + "\\frac{" + numText + "}{" + denominator + "}";
        }

        /// <summary>
        /// Example: -2 → "(-2)", giving 2\pi \times (-2).
        /// </summary>
        private static string FormatCycleLaTeX(long cycle)
        {
            // 음수 순환값은 LaTeX에서 2\pi \times -1 형태가 되지 않도록 괄호를 붙인다.
            return cycle < 0 ? $"({cycle})" : cycle.ToString();
        }

        private static string FormatDecimal(decimal value)
        {
            // Prints up to 28 fractional digits, matching decimal's maximum scale. Trailing zeros
            // are dropped and '.' is the separator regardless of culture: 0.5000m → "0.5".
            return value.ToString("0.############################",
                System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Plain-text counterpart of ToLaTeXPiMultiple: 1/2 → "π/2", 3/2 → "3π/2", -1 → "-π", 2 →
        /// "2π".
        /// </summary>
        private static string FormatPiMultiple(Rational coefficient)
        {
            if (coefficient.IsZero)
                return "0";

            string sign = coefficient.IsNegative ? "-" : "";

            BigInteger numerator = coefficient.Numerator;
            BigInteger denominator = coefficient.Denominator;

            if (numerator.IsOne && denominator.IsOne)
                return sign + "π";

            if (denominator.IsOne)
                return sign + numerator + "π";

            if (numerator.IsOne)
                return sign + "π/" + denominator;

            return sign + numerator + "π/" + denominator;
        }


        /// <summary>
        /// Rational.Truncate(...)를 사용하지 않고 소수 표현값을 분수로 복원합니다.
        /// Rational 생성자가 분수 표기에서 약분/최대공약수(GCD)를 수행하므로,
        /// 여기서는 분모를 늘려가며 정수화 여부를 확인하는 단순 방식만 사용합니다.
        /// </summary>
        private static Rational DecimalToRational(decimal value)
        {
            // 1/4, 1/3, 1/6 같은 특수각 분수는 값이 커지지 않으므로 단순 분모 탐색으로 충분하다.
            // 오차는 작은 범위로 허용하되, 정수화되지 않으면 예외를 낸다.
            const int maxDenominator = 1_000_000;
            // Denominators are tried in increasing order, so the first match is the smallest
            // denominator within epsilon. A value that never matches costs a million iterations
            // before the exception.
            const decimal epsilon = 0.000000000001m;

            for (int denominator = 1; denominator <= maxDenominator; denominator++)
            {
                // Throws OverflowException when value times the denominator exceeds the decimal
                // range.
                decimal scaled = value * denominator;
                // 정수화 여부 확인은 타입 변환 전에 MidpointRounding.AwayFromZero로 반올림해 일관성을 높입니다.
                decimal rounded = Math.Round(scaled, 0, MidpointRounding.AwayFromZero);

                // Example: 0.3333333333333333333333333333 × 3 differs from 1 by 1e-28, which is
                // below epsilon, so 1/3 is returned.
                if (Math.Abs(scaled - rounded) < epsilon)
                    return new Rational(
                        new BigInteger(rounded),
                        new BigInteger(denominator)
                    );
            }

            throw new ArithmeticException(
                "decimal 값을 충분히 정확한 Rational로 변환할 수 없습니다."
            );
        }

        #endregion
    }

    /// <summary>
    /// Degree 분해 결과
    /// </summary>
    public readonly struct AngleDegreeResult
    {
        /// <summary>
        /// 원본 Degree 값
        /// </summary>
        public decimal Original { get; }

        /// <summary>
        /// 360도 순환 횟수
        /// </summary>
        public long CycleCount { get; }

        /// <summary>
        /// 순환 후 남은 값
        /// </summary>
        public decimal Remainder { get; }

        public AngleDegreeResult(
            decimal original,
            long cycleCount,
            decimal remainder)
        {
            Original = original;
            CycleCount = cycleCount;
            Remainder = remainder;
        }
    }

    /// <summary>
    /// Radian 분해 결과
    /// </summary>
    public readonly struct AngleRadianResult
    {
        /// <summary>
        /// 원본 Radian 값
        /// </summary>
        public decimal Original { get; }

        /// <summary>
        /// 2π 순환 횟수
        /// </summary>
        public long CycleCount { get; }

        /// <summary>
        /// 순환 후 남은 값
        /// </summary>
        public decimal Remainder { get; }

        public AngleRadianResult(
            decimal original,
            long cycleCount,
            decimal remainder)
        {
            Original = original;
            CycleCount = cycleCount;
            Remainder = remainder;
        }
    }

    /// <summary>
    /// PiRadian 분해 결과
    /// </summary>
    public readonly struct AngleRadianPiResult
    {
        /// <summary>
        /// 원본 Rational 계수 값
        /// </summary>
        public Rational Original { get; }

        /// <summary>
        /// 2π 순환 횟수
        /// </summary>
        public long CycleCount { get; }

        /// <summary>
        /// 순환 후 남은 Rational 계수 값
        /// </summary>
        public Rational Remainder { get; }

        public AngleRadianPiResult(
            Rational original,
            long cycleCount,
            Rational remainder)
        {
            Original = original;
            CycleCount = cycleCount;
            Remainder = remainder;
        }
    }
}
