/*
 * Tests the angle helpers, the exact ratios of special angles, CoordinateTrig fed an angle or a
 * point, and Vector2D arithmetic on Rationals. CoordinateTrig is reused within a test: each Update
 * call replaces its state, and IsExact turns on or off to match the input. Invalid input is
 * expected to set Validity and to raise PropertyChanged, not to throw.
 */
using NumberSystem;
using Trigonometry;

namespace Tests;

public class TrigonometryTests
{
    [Fact]
    public void Angle_NormalisesDecomposesConvertsAndFormats()
    {
        // -30° = 360·(-1) + 330, so one negative turn plus a remainder of 330.
        AngleDegreeResult degree = Angle.DecomposeDegree(-30m);
        Assert.Equal((-1L, 330m), (degree.CycleCount, degree.Remainder));

        // -π/2 = 2π·(-1) + 3π/2.
        AngleRadianPiResult pi = Angle.DecomposeRadianPi(new Rational(-1, 2));
        Assert.Equal(-1, pi.CycleCount);
        Assert.Equal(new Rational(3, 2), pi.Remainder);

        // 60° becomes π/3 radians, so the π coefficient comes back exactly as 1/3.
        Assert.Equal(new Rational(1, 3), Angle.RadianToRadianPi(Angle.DegreeToRadian(60m)));
        // 2π/3 is 120°, a special angle; 30.5° is not.
        Assert.True(Angle.TryRadianPiToDegreeSpecial(new Rational(2, 3), out decimal special));
        Assert.Equal(120m, special);
        Assert.False(Angle.IsSpecialAngle(30.5m));

        // 5π/2 = 2π·1 + π/2.
        Assert.Equal("5π/2 = 2π × 1 + π/2", Angle.ToStringRadianPi(new Rational(5, 2)));
        Assert.Equal("-\\frac{3\\pi}{4}", Angle.ToLaTeXPiMultiple(new Rational(-3, 4)));
    }

    [Fact]
    public void SpecialAngle_GivesExactRatios()
    {
        // 240° lies in the third quadrant: sin = -√3/2, cos = -1/2, and tan = sin/cos = √3.
        SpecialAngleTrigonometry a240 = SpecialAngleTrigonometry.FromDegree(240);
        Assert.Equal("-√3/2", a240.SinExact.ToString());
        Assert.Equal("-1/2", a240.CosExact.ToString());
        Assert.Equal("√3", a240.TanExact.ToString());
        Assert.Equal(Quadrant.Third, a240.PointQuadrant);

        // tan 30° = 1/√3, rationalised to √3/3; csc 45° = 1/(√2/2) = √2; tan 270° is negative
        // infinity.
        Assert.Equal("√3/3", SpecialAngleTrigonometry.FromDegree(30).TanExact.ToString());
        Assert.Equal("√2", SpecialAngleTrigonometry.FromDegree(45).CscExact.ToString());
        Assert.Equal(Infinity.FromSign(-1), SpecialAngleTrigonometry.FromDegree(270).TanExact);
        // Exactly 16 of the angles returned by AllSpecialAngles are valid.
        Assert.Equal(16, SpecialAngleTrigonometry.AllSpecialAngles().Count(a => a.IsValid));
    }

    [Theory]
    [InlineData(10, SpecialAngleValidity.NotMultipleOfFifteen)]
    [InlineData(75, SpecialAngleValidity.NotInReferenceAngleSet)]
    public void NonSpecialAngle_IsRejected(long degree, SpecialAngleValidity validity)
    {
        // 10 is not a multiple of 15. 75 is a multiple of 15 but is not in the reference set.
        // Either way the exact getters throw and SaveResult begins with the failure marker.
        SpecialAngleTrigonometry angle = SpecialAngleTrigonometry.FromDegree(degree);
        Assert.Equal(validity, angle.Validity);
        Assert.Throws<InvalidOperationException>(() => angle.SinExact);
        Assert.StartsWith("[판별 실패", angle.SaveResult());
    }

    [Fact]
    public void CoordinateTrig_FromAngle()
    {
        var trig = new CoordinateTrig();
        trig.UpdateByAngle("240", AngleMode.Degree);
        Assert.True(trig.IsExact);
        Assert.Contains("(정확값 = -√3/2)", trig.SaveResult());

        // 1 radian is not a special angle, so only the double ratios are set and SinExact throws.
        trig.UpdateByAngle(1.0, AngleMode.Radian);
        Assert.False(trig.IsExact);
        Assert.Equal(Math.Sin(1.0), trig.Sin, 12);
        Assert.Throws<InvalidOperationException>(() => trig.SinExact);
    }

    [Fact]
    public void CoordinateTrig_FromCoordinate()
    {
        // Point (3, 4) has r = √(9 + 16) = 5, so sin = y/r = 4/5.
        var trig = new CoordinateTrig(new Rational(3), new Rational(4));
        Assert.Equal(new Rational(5), trig.DistanceExact);
        Assert.Equal(new Rational(4, 5), trig.SinExact);

        // At (1, 1), r = √2, so cos = 1/√2 = √2/2.
        trig.UpdateByCoordinate(Rational.One, Rational.One);
        Assert.Equal("√2/2", trig.CosExact.ToString());
        Assert.Equal(Quadrant.First, trig.PointQuadrant);
    }

    [Fact]
    public void CoordinateTrig_ReportsParseFailureAndOrigin()
    {
        var trig = new CoordinateTrig();
        var announced = new List<string?>();
        // The handler is attached before the update so that every property name raised is
        // recorded.
        trig.PropertyChanged += (_, e) => announced.Add(e.PropertyName);
        trig.UpdateByAngle("abc", AngleMode.Degree);
        Assert.Equal(TrigInputValidity.ParseFailed, trig.Validity);
        Assert.Contains(nameof(CoordinateTrig.IsValid), announced);
        Assert.Contains(nameof(CoordinateTrig.ErrorMessage), announced);
        Assert.StartsWith("[계산 불가 : ParseFailed]", trig.SaveResult());

        // At the origin r = 0, so the ratios are Undefined.Value rather than an exception.
        trig.UpdateByCoordinate(Rational.Zero, Rational.Zero);
        Assert.Equal(TrigInputValidity.OriginUndefined, trig.Validity);
        Assert.Equal(Undefined.Value, trig.SinExact);
    }

    [Fact]
    public void Vector2D_ComputesExactly()
    {
        var a = new Vector2D(1, 2);
        var b = new Vector2D(3, 4);
        Assert.Equal(new Vector2D(4, 6), a + b);
        Assert.Equal(new Vector2D(-2, -2), a - b);
        // Dot = 1·3 + 2·4 = 11; cross = 1·4 - 2·3 = -2.
        Assert.Equal(new Rational(11), Vector2D.Dot(a, b));
        Assert.Equal(new Rational(-2), Vector2D.Cross(a, b));
        // (3, 4) has length 5, so its unit vector is (3/5, 4/5); (1, 1) has the exact length √2.
        Assert.Equal(new Vector2D(new Rational(3, 5), new Rational(4, 5)), b.Normalize());
        Assert.Equal("√2", new Vector2D(1, 1).Length().ToString());
        Assert.Equal(new Vector2D(1, 1), new Vector2D(2, 2) / 2);
        // A point with x = 0 lies on the y axis, which is reported apart from the four quadrants.
        Assert.Equal(Quadrant.OnYAxis, new Vector2D(0, -1).GetQuadrant());
    }
}
