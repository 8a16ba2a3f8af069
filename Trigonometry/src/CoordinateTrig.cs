using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using NumberSystem;

namespace Trigonometry
{
    /// <summary>
    /// 좌표/각도 기반 삼각비 계산 클래스.
    /// 
    /// 저장 모드는 2가지입니다.
    /// - Exact: 좌표를 INumberSystem 정확값으로 저장
    /// - Approx: 정확값으로 표현할 수 없는 각도 입력은 double 근사값으로만 저장
    /// 
    /// 예: 60° (특수각) -> Exact
    /// 예: 1 rad (임의 각도)  -> Approx
    ///
    /// 근사 상태에서도 X, Y로 좌표를 읽을 수 있다
    /// </summary>
    public class CoordinateTrig:  System.ComponentModel.INotifyPropertyChanged
    {
        // 정확 모드(Exact)일 때 보관하는 실제 좌표.
        // 근사 모드(Approx)일 때는 null이며, Distance/Angle 등 double 연산은 항상 _x, _y 필드를 사용.
        private Vector2D? _exactPoint;
        /// <summary>
        /// _x and _y hold the point in both modes. In Exact mode they mirror _exactPoint, so the
        /// double properties never depend on the mode.
        /// </summary>
        private double _x;
        private double _y;

        /// <summary>정확한 좌표 모드인지 여부.</summary>
        public bool IsExact => _exactPoint.HasValue;

        /// <summary>삼각비 계산이 유효한지(원점/파싱 실패가 아닌지).</summary>
        public bool IsValid => Validity == TrigInputValidity.Valid;

        /// <summary>
        /// 특수각 정보.
        /// Degree/PiRadian 각도 입력이 특수각일 때만 값이 채워진다.
        /// </summary>
        public SpecialAngleTrigonometry? SpecialAngle { get; private set; }

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
        /// <summary>입력 해석에 사용한 각도 단위.</summary>
        public AngleMode Mode { get; private set; } = AngleMode.Degree;

        /// <summary>현재 상태의 유효성 코드.</summary>
        public TrigInputValidity Validity { get; private set; } = TrigInputValidity.Valid;

        /// <summary>OriginUndefined / ParseFailed 시 사용자에게 보여줄 메시지(Binding용).</summary>
        public string ErrorMessage { get; private set; } = string.Empty;
        public CoordinateTrig()
        {
            // The default point (1, 0) is the 0° direction and passes the origin check.
            UpdateByCoordinate(Rational.One, Rational.Zero);
        }
        public CoordinateTrig(Rational x, Rational y)
        {
            UpdateByCoordinate(x, y);
        }

        public CoordinateTrig(INumberSystem x, INumberSystem y)
        {
            UpdateByCoordinate(x, y);
        }

        /// <summary>
        /// Rational 타입 전용 오버로드.
        /// INumberSystem 오버로드로 전달합니다.
        /// </summary>
        public void UpdateByCoordinate(Rational x, Rational y)
        {
            // The casts select the INumberSystem overload; without them this call would resolve to
            // this same method.
            UpdateByCoordinate((INumberSystem)x, (INumberSystem)y);
        }

        /// <summary>
        /// 좌표를 INumberSystem 형태로 받아 분수/무리수 체계를 유지한 채 정확값 모드로 저장.
        /// </summary>
        public void UpdateByCoordinate(INumberSystem x, INumberSystem y)
        {
            // A coordinate input is not an angle input, so any earlier special angle is dropped
            // and the exact ratios are computed from the point.
            SpecialAngle = null;
            SetExactPoint(new Vector2D(x, y));
        }

        /// <summary>
        /// double 근사 모드 전용 오버로드.
        /// 정확값 없이 원본 double만 보관.
        /// </summary>
        public void UpdateByCoordinateApprox(double x, double y)
        {
            SpecialAngle = null;
            // With no exact point, IsExact is false, and ExactPoint and the *Exact properties
            // throw.
            _exactPoint = null;
            _x = x;
            _y = y;
            ApplyOriginCheckAndNotify();
        }

        /// <summary>정확한 좌표 모드 저장 후 최종 상태/변경 알림.</summary>
        private void SetExactPoint(Vector2D point)
        {
            _exactPoint = point;
            _x = point.X.ToDouble();
            _y = point.Y.ToDouble();
            ApplyOriginCheckAndNotify();
        }

        /// <summary>
        /// 공통 검사: (0, 0)이면 OriginUndefined 상태로 기록, 모든 계산 상태 변경 알림.
        /// </summary>
        private void ApplyOriginCheckAndNotify()
        {
            // Only an exact zero counts as the origin; a point such as (1e-300, 0) stays Valid.
            if (_x == 0 && _y == 0)
            {
                Validity = TrigInputValidity.OriginUndefined;
                ErrorMessage = "x, y가 모두 0이므로(원점) 각도 및 일부 삼각비가 정의되지 않습니다.";
            }
            else
            {
                Validity = TrigInputValidity.Valid;
                ErrorMessage = string.Empty;
            }

            RaiseAllChanged();
        }

        /// <summary>
        /// 입력 문자열을 decimal로 변환 시도, 실패 시 ParseFailed 상태.
        /// 모드에 따라 현재 좌표(x, y)를 계산(모드 반영 각도 -> cos / sin).
        /// </summary>
        public void UpdateByAngle(string angle, AngleMode mode)
        {
            // Invariant culture makes '.' the only decimal separator. NumberStyles.Float also
            // accepts a sign, an exponent and surrounding spaces, so "1e2" reads as 100, while
            // "1,5" fails.
            if (!decimal.TryParse(angle, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal angleDecimal))
            {
                // On failure _x and _y are left as they were, so X, Y and the double ratios keep
                // showing the previous point while IsValid is false.
                Mode = mode;
                SpecialAngle = null;
                _exactPoint = null;
                Validity = TrigInputValidity.ParseFailed;
                ErrorMessage = $"'{angle}' 값을 각도로 해석할 수 없습니다.";
                RaiseAllChanged();
                return;
            }

            UpdateByAngle(angleDecimal, mode);
        }

        /// <summary>
        /// 숫자 각도 + 모드 입력. 각도를 Rational로 변환해 처리합니다.
        /// </summary>
        public void UpdateByAngle(decimal angle, AngleMode mode)
        {
            UpdateByAngle(new Rational(angle), mode);
        }

        /// <summary>
        /// UpdateByAngle(decimal angle, AngleMode mode)의 double 버전
        /// </summary>
        public void UpdateByAngle(double angle, AngleMode mode)
            => UpdateByAngle((decimal)angle, mode);

        public void UpdateByAngle(Rational angleValue, AngleMode mode)
        {
            Mode = mode;
            // Cleared first so that a non-special angle does not keep the previous special angle.
            SpecialAngle = null;

            // Degree/PiRadian 입력이 특수각이면 근사값 경로로 넘어가기 전에
            // 특수각 정보를 써서 정확한 삼각비를 유지한다.
            if (mode == AngleMode.Degree || mode == AngleMode.PiRadian)
            {
                // Degree input goes through FromDegree and PiRadian input is taken as a
                // coefficient of π. Raw radians never take the special path.
                SpecialAngleTrigonometry special = mode == AngleMode.Degree
                    ? SpecialAngleTrigonometry.FromDegree(angleValue)
                    : new SpecialAngleTrigonometry(angleValue);

                if (special.IsValid)
                {
                    SpecialAngle = special;
                    // SetExactPoint already runs the origin check and notification, so returning
                    // here skips the double path entirely.
                    SetExactPoint(special.UnitVector);
                    return;
                }
            }

            double angleNumber = angleValue.ToDouble();

            // Any other mode value is read as radians.
            double radian = mode switch
            {
                AngleMode.Degree => angleNumber * Math.PI / 180.0,
                AngleMode.PiRadian => angleNumber * Math.PI,
                AngleMode.Radian => angleNumber,
                _ => angleNumber
            };

            _exactPoint = null;
            // Doubles do not land exactly on the axes: Math.Cos(Math.PI / 2) is about 6.1e-17, so
            // Tan is about 1.6e16 rather than infinity. The special-angle path above keeps such
            // angles exact.
            _x = Math.Cos(radian);
            _y = Math.Sin(radian);
            // cos and sin are never both zero, so an angle input cannot produce the origin and is
            // set Valid without the check.
            Validity = TrigInputValidity.Valid;
            ErrorMessage = string.Empty;
            RaiseAllChanged();
        }

        public double X => _x;

        public double Y => _y;
        public double Distance => Math.Sqrt(_x * _x + _y * _y);

        /// <summary>[0, 2π) 범위의 라디안 각도 (atan2 + 2π 보정).</summary>
        public double RadianAngle
        {
            get
            {
                // Math.Atan2 returns values in (-π, π] and gives 0 for (0, 0). Adding 2π maps
                // negatives into [0, 2π), e.g. -π/2 → 3π/2.
                double angle = Math.Atan2(_y, _x);
                return angle < 0 ? angle + Math.PI * 2 : angle;
            }
        }

        public double DegreeAngle => RadianAngle * 180.0 / Math.PI;

        /// <summary>sin θ = y / r. 분모가 0이면 분자에 따라 +∞, -∞, NaN.</summary>
        public double Sin => DivideToInfinity(_y, Distance);

        /// <summary>cos θ = x / r. 분모가 0이면 분자에 따라 +∞, -∞, NaN.</summary>
        public double Cos => DivideToInfinity(_x, Distance);

        /// <summary>tan θ = y / x. x = 0이면 +∞, -∞ 또는 NaN.</summary>
        public double Tan => DivideToInfinity(_y, _x);

        /// <summary>csc θ = r / y. y = 0이면 +∞, -∞ 또는 NaN.</summary>
        public double Csc => DivideToInfinity(Distance, _y);

        /// <summary>sec θ = r / x. x = 0이면 +∞, -∞ 또는 NaN.</summary>
        public double Sec => DivideToInfinity(Distance, _x);

        /// <summary>cot θ = x / y. y = 0이면 +∞, -∞ 또는 NaN.</summary>
        public double Cot => DivideToInfinity(_x, _y);

        /// <summary>
        /// 분모가 0이면 분자(numerator) 부호에 따라 +∞ / -∞ / NaN.
        /// </summary>
        private static double DivideToInfinity(double numerator, double denominator)
        {
            // Only an exact zero denominator takes the infinity branch; a tiny one such as 6.1e-17
            // yields a huge finite value. At the origin both sides are zero, so Sin and Cos are
            // NaN.
            if (denominator != 0)
                return numerator / denominator;

            if (numerator > 0) return double.PositiveInfinity;
            if (numerator < 0) return double.NegativeInfinity;
            return double.NaN;
        }

        /// <summary>
        /// Exact 모드 전용 정확한 좌표. Approx 모드에서 접근 시 예외.
        /// </summary>
        public  Vector2D ExactPoint
        {
            get
            {
                if (_exactPoint is not { } point)
                    throw new InvalidOperationException("현재 좌표/각도는 정확한 형태로 표현할 수 없습니다. IsExact를 먼저 확인하세요.");
                return point;
            }
        }

        public INumberSystem XExact => ExactPoint.X;

        public INumberSystem YExact => ExactPoint.Y;

        /// <summary>
        /// With a special angle the point is the unit vector, so the distance is 1 without
        /// computing a length.
        /// </summary>
        public INumberSystem DistanceExact => SpecialAngle != null ? INumberSystem.One : ExactPoint.Length();

        /// <summary>
        /// The special angle's own values take precedence over computing from ExactPoint.
        /// </summary>
        public INumberSystem SinExact => SpecialAngle != null ? SpecialAngle.SinExact : ExactPoint.SinExact();

        public INumberSystem CosExact => SpecialAngle != null ? SpecialAngle.CosExact : ExactPoint.CosExact();

        public INumberSystem TanExact => SpecialAngle != null ? SpecialAngle.TanExact : ExactPoint.TanExact();

        public INumberSystem CscExact => SpecialAngle != null ? SpecialAngle.CscExact : ExactPoint.CscExact();

        public INumberSystem SecExact => SpecialAngle != null ? SpecialAngle.SecExact : ExactPoint.SecExact();

        public INumberSystem CotExact => SpecialAngle != null ? SpecialAngle.CotExact : ExactPoint.CotExact();
        /// <summary>
        /// The approximate branch compares with exact zero, so an angle entered in radians near π/2
        /// is reported as First, not OnYAxis.
        /// </summary>
        public Quadrant PointQuadrant => IsExact ? ExactPoint.GetQuadrant() : ApproxQuadrant();

        /// <summary>
        /// 근사 모드의 사분면(위치) 판정.
        /// 원점이면 Origin, x·y 중 하나가 0이면 좌표축(OnXAxis / OnYAxis)으로 분류.
        /// 예: x만 0이면 OnYAxis
        /// </summary>
        private Quadrant ApproxQuadrant()
        {
            // The origin is tested before the axes so that (0, 0) is not reported as OnXAxis.
            if (_x == 0 && _y == 0) return Quadrant.Origin;
            if (_y == 0) return Quadrant.OnXAxis;
            if (_x == 0) return Quadrant.OnYAxis;
            if (_x > 0 && _y > 0) return Quadrant.First;
            if (_x < 0 && _y > 0) return Quadrant.Second;
            if (_x < 0 && _y < 0) return Quadrant.Third;
            // Only x > 0 and y < 0 remain here.
            return Quadrant.Fourth;
        }

        /// <summary>
        /// SaveResult와 동일한 요약 문자열을 반환.
        /// </summary>
        public override string ToString() => SaveResult();

        /// <summary>INumberSystem 계산/변환 실패 시 UI용 플레이스홀더.</summary>
        private static string ExactText(Func<INumberSystem> getter)
        {
            // Only NotSupportedException is turned into the placeholder; other exceptions still
            // propagate.
            try
            {
                return getter().ToString();
            }
            catch (NotSupportedException)
            {
                return "표현 불가";
            }
        }

        /// <summary>
        /// 계산 가능 여부와 정확/근사(double) 여부를 반영해 요약 문자열 생성.
        /// 정확 모드일 때만 정확값 문자열 포함, SpecialAngle이면 참조각/사분면 구간 추가.
        /// 정상: 좌표, 거리, 각도, sin…cot, 사분면 한 줄씩.
        /// </summary>
        public string SaveResult()
        {
            // An invalid state yields a single line, so after a parse failure the stored point is
            // not printed.
            if (!IsValid)
            {
                return $"[계산 불가 : {Validity}] {ErrorMessage}";
            }

            string coord = IsExact
                ? $"좌표 : ({XExact}, {YExact})  [정확값]"
                : $"좌표 : ({X:F6}, {Y:F6})  [근사값]";

            string distance = IsExact
                ? ExactText(() => DistanceExact)
                : Distance.ToString("F6");

            // The F6 formats use the current culture, unlike the invariant parsing in
            // UpdateByAngle. csc, sec and cot show only the double value, even in Exact mode.
            string result =
                $"{coord}\n" +
                $"거리 : {distance}\n" +
                $"각도 : {DegreeAngle:F6}°  ({RadianAngle:F6} rad)\n" +
                $"sin = {Sin:F6}{(IsExact ? "   (정확값 = " + ExactText(() => SinExact) + ")" : string.Empty)}\n" +
                $"cos = {Cos:F6}{(IsExact ? "   (정확값 = " + ExactText(() => CosExact) + ")" : string.Empty)}\n" +
                $"tan = {Tan:F6}{(IsExact ? "   (정확값 = " + ExactText(() => TanExact) + ")" : string.Empty)}\n" +
                $"csc = {Csc:F6}\n" +
                $"sec = {Sec:F6}\n" +
                $"cot = {Cot:F6}\n" +
                $"사분면 : {PointQuadrant}";

            if (SpecialAngle != null)
            {
                // Example: QuadrantIndex 2 prints "[180°, 270°)".
                result += $"\n특수각 정보 : 참조각 {SpecialAngle.ReferenceDegree}°, 구간 {SpecialAngle.QuadrantIndex} ([{SpecialAngle.QuadrantIndex * 90}°, {SpecialAngle.QuadrantIndex * 90 + 90}°))";
            }

            return result;
        }

        /// <summary>
        /// SaveResult와 동일한 요약을 Console에 출력(디버그/테스트/콘솔앱용).
        /// </summary>
        public void PrintResult()
        {
            Console.WriteLine(SaveResult());
        }

        /// <summary>
        /// 지정한 프로퍼티에 대해 PropertyChanged 이벤트를 발생시킨다.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // CallerMemberName supplies the calling member's name when no name is passed.
            PropertyChanged?.Invoke(this,
                new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 좌표·각도·삼각비 등 모든 계산 공개 프로퍼티를 한꺼번에 알린다.
        /// ApplyOriginCheckAndNotify() 또는 UpdateByAngle()에서 호출한다.
        /// </summary> 
        private void RaiseAllChanged()
        {
            OnPropertyChanged(nameof(X));
            OnPropertyChanged(nameof(Y));
            OnPropertyChanged(nameof(Distance));
            OnPropertyChanged(nameof(RadianAngle));
            OnPropertyChanged(nameof(DegreeAngle));
            OnPropertyChanged(nameof(Sin));
            OnPropertyChanged(nameof(Cos));
            OnPropertyChanged(nameof(Tan));
            OnPropertyChanged(nameof(Csc));
            OnPropertyChanged(nameof(Sec));
            OnPropertyChanged(nameof(Cot));
            OnPropertyChanged(nameof(IsExact));
            OnPropertyChanged(nameof(SpecialAngle));
            OnPropertyChanged(nameof(PointQuadrant));
            OnPropertyChanged(nameof(Mode));
            OnPropertyChanged(nameof(Validity));
            OnPropertyChanged(nameof(IsValid));
            OnPropertyChanged(nameof(ErrorMessage));
        }
    }
}
