using System.Globalization;
using NumberSystem;
using Trigonometry;

// 사용법: dotnet run --project Trigonometry/example -- <각도> [Degree|Radian|PiRadian]
// 예: 240 Degree, 0.75 PiRadian, 1 Radian
string angle = args.Length > 0 ? args[0] : "240";
AngleMode mode = args.Length > 1 ? Enum.Parse<AngleMode>(args[1], ignoreCase: true) : AngleMode.Degree;

// 각도의 순환 분해 (숫자로 읽히는 경우만)
if (decimal.TryParse(angle, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal value))
{
    Console.WriteLine(mode switch
    {
        AngleMode.Degree => Angle.ToStringDegree(value),
        AngleMode.Radian => Angle.ToStringRadian(value),
        _ => Angle.ToStringRadianPi(new Rational(value)),
    });
}

// 삼각비 계산 (특수각이면 정확값이 함께 나온다)
var trig = new CoordinateTrig();
trig.UpdateByAngle(angle, mode);
trig.PrintResult();
