/*
 * Tests the exact number types: Rational, Radical, Pi, Infinity and Undefined, and how
 * NumberExpressionParser turns typed text into them. Arithmetic through INumberSystem is expected
 * either to give an exact value or to throw NotSupportedException, never to round. The last
 * NumberSystemTests case follows entered text through Parse and Pi.TryGetPiCoefficient into
 * CoordinateTrig in PiRadian mode. LaTeXParserTests check the tree LaTeXParser builds and the
 * strings LaTeXHelper writes.
 */
using NumberSystem;
using Trigonometry;

namespace Tests;

public class NumberSystemTests
{
    [Fact]
    public void Rational_IsReducedWithSignOnNumerator()
    {
        // 2/-4 reduces by 2 to -1/2. The sign moves onto the numerator, so Numerator gives the
        // size 1, SignedNumerator gives -1, and Denominator is 2.
        var r = new Rational(2, -4);
        Assert.Equal(-1, r.SignedNumerator);
        Assert.Equal(1, r.Numerator);
        Assert.Equal(2, r.Denominator);
        Assert.Equal("-1/2", r.ToString());
        Assert.Equal("-\\frac{1}{2}", r.ToLaTeX());
        // A decimal and a double both turn into the reduced fraction: 22.5 becomes 45/2 and 0.5
        // becomes 1/2.
        Assert.Equal(new Rational(45, 2), new Rational(22.5m));
        Assert.Equal(new Rational(1, 2), new Rational(0.5));
        // 1/2 + 2/3 = 3/6 + 4/6 = 7/6.
        Assert.Equal(new Rational(7, 6), new Rational(1, 2) + new Rational(2, 3));
        // A zero denominator throws both when a Rational is built and when dividing by Zero.
        Assert.Throws<DivideByZeroException>(() => new Rational(1, 0));
        Assert.Throws<DivideByZeroException>(() => Rational.One / Rational.Zero);
    }

    [Fact]
    public void Radical_MovesSquareFactorsOutAndRationalises()
    {
        // 12 = 4·3, so the square factor 4 comes out as 2, leaving 2√3.
        Assert.Equal("2√3", Radical.Sqrt(new Rational(12)).ToString());
        // A perfect square collapses to a plain Rational: √(1/4) = 1/2 and √1 = 1.
        Assert.Equal(new Rational(1, 2), Radical.Sqrt(new Rational(1, 4)));
        Assert.Equal(Rational.One, Radical.Sqrt(Rational.One));

        INumberSystem sqrt2 = new Radical(2, 2);
        // 1/√2 is rationalised as √2/√2·1/√2 = √2/2.
        Assert.Equal("√2/2", (INumberSystem.One / sqrt2).ToString());
        Assert.Equal("\\frac{\\sqrt{2}}{2}", (INumberSystem.One / sqrt2).ToLaTeX());

        INumberSystem halfSqrt3 = new Rational(1, 2) * new Radical(2, 3);
        // (½√3)² = ¼·3 = 3/4, which comes back as a Rational.
        Assert.Equal(new Rational(3, 4), halfSqrt3 * halfSqrt3);
        // Like radicals add their coefficients: √2 + √2 = 2√2.
        Assert.Equal("2√2", (sqrt2 + sqrt2).ToString());
    }

    [Fact]
    public void InexactResults_ThrowNotSupported()
    {
        INumberSystem sqrt2 = new Radical(2, 2);
        // √2 + √3, a nested root, a negative radicand, π + 1 and infinity times a number have no
        // exact form here, so each one throws.
        Assert.Throws<NotSupportedException>(() => sqrt2 + new Radical(2, 3));
        Assert.Throws<NotSupportedException>(() => Radical.Sqrt(sqrt2));
        Assert.Throws<NotSupportedException>(() => Radical.Sqrt(new Rational(-1)));
        Assert.Throws<NotSupportedException>(() => (INumberSystem)new Pi() + Rational.One);
        Assert.Throws<NotSupportedException>(() => (INumberSystem)Infinity.FromSign(1) * Rational.One);
    }

    [Fact]
    public void Pi_KeepsExactCoefficients()
    {
        // A Rational times Pi gives a Pi with coefficient 1/3.
        Pi third = new Rational(1, 3) * new Pi();
        Assert.Equal("\\frac{\\pi}{3}", third.ToLaTeX());
        Assert.Equal("π/3", third.ToString());
        // A negative coefficient puts the sign in front, a whole number is written before \pi, and
        // zero drops π entirely.
        Assert.Equal("-\\frac{3\\pi}{4}", Pi.ToLaTeX(new Rational(-3, 4)));
        Assert.Equal("2\\pi", Pi.ToLaTeX(new Rational(2)));
        Assert.Equal("0", Pi.ToLaTeX(Rational.Zero));
        Assert.Equal(new Pi(new Rational(1, 6)), new Pi() / new Rational(6));
        // π/2 + π = 3π/2.
        Assert.Equal(new Pi(new Rational(3, 2)), (INumberSystem)new Pi() / 2 + new Pi());
        // Dividing one Pi by another cancels π and leaves the Rational 1/3.
        Assert.Equal(new Rational(1, 3), (INumberSystem)third / new Pi());
    }

    [Fact]
    public void TryGetPiCoefficient_AcceptsPiMultiplesAndZeroOnly()
    {
        // Only multiples of π and zero give a coefficient; π - π counts as zero. A nonzero
        // Rational and null are refused.
        Assert.True(Pi.TryGetPiCoefficient(new Rational(3, 4) * new Pi(), out Rational c));
        Assert.Equal(new Rational(3, 4), c);
        Assert.True(Pi.TryGetPiCoefficient(Rational.Zero, out c));
        Assert.True(c.IsZero);
        Assert.True(Pi.TryGetPiCoefficient((INumberSystem)new Pi() - new Pi(), out c));
        Assert.False(Pi.TryGetPiCoefficient(Rational.One, out _));
        Assert.False(Pi.TryGetPiCoefficient(null, out _));
    }

    [Fact]
    public void InfinityAndUndefined_HaveNoFiniteValue()
    {
        // Only the sign of the argument matters, so FromSign(-3) is negative infinity.
        Assert.Equal(double.NegativeInfinity, Infinity.FromSign(-3).ToDouble());
        Assert.Equal("-\\infty", Infinity.FromSign(-3).ToLaTeX());
        // Negating negative infinity gives positive infinity.
        Assert.Equal(Infinity.FromSign(1), -(INumberSystem)Infinity.FromSign(-1));
        Assert.True(double.IsNaN(Undefined.Value.ToDouble()));
    }

    /// <summary>
    /// Parenthesised pieces, a leading minus, π written before or after the number and sums of π
    /// terms all reduce to one exact coefficient, e.g. π/4 + π = 5π/4.
    /// </summary>
    [Theory]
    [InlineData("(2π)/(3)", 2, 3)]
    [InlineData("-(1)/(2)π", -1, 2)]
    [InlineData("2π", 2, 1)]
    [InlineData("π/4 + π", 5, 4)]
    public void Parser_ReadsPiMultiplesExactly(string text, int numerator, int denominator)
        => Assert.Equal(new Pi(new Rational(numerator, denominator)), NumberExpressionParser.Parse(text));

    [Fact]
    public void Parser_ReadsDecimalsAndFractionsExactly()
    {
        // Decimal text is read exactly as 45/2, not as a double. The pieces (0.5)(1) written side
        // by side multiply to 1/2.
        Assert.Equal(new Rational(45, 2), NumberExpressionParser.Parse("22.5"));
        Assert.Equal(new Rational(-1, 3), NumberExpressionParser.Parse("-(1)/(3)"));
        Assert.Equal(new Rational(1, 2), NumberExpressionParser.Parse("(0.5)(1)"));
    }

    /// <summary>
    /// Empty text, letters, an unclosed bracket, two decimal points, a trailing operator, a lone
    /// point and empty brackets must all throw FormatException.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("abc")]
    [InlineData("(1")]
    [InlineData("1.2.3")]
    [InlineData("1-")]
    [InlineData(".")]
    [InlineData("()")]
    public void Parser_RejectsMalformedText(string text)
        => Assert.Throws<FormatException>(() => NumberExpressionParser.Parse(text));

    [Fact]
    public void AngleEntry_GivesExactSine()
    {
        // MainWindow: MathBox 글자 → Parse → π 계수 → CoordinateTrig (PiRadian)
        INumberSystem angle = NumberExpressionParser.Parse("(1)/(3)π");
        // The coefficient 1/3 stands for π/3 = 60°, a special angle, so the sine comes out exactly
        // as √3/2.
        Assert.True(Pi.TryGetPiCoefficient(angle, out Rational coefficient));

        var trig = new CoordinateTrig();
        trig.UpdateByAngle(coefficient, AngleMode.PiRadian);

        Assert.True(trig.IsExact);
        Assert.Equal("\\frac{\\sqrt{3}}{2}", trig.SinExact.ToLaTeX());
    }
}

public class LaTeXParserTests
{
    [Fact]
    public void Parse_BuildsFractionRootAndSuperscript()
    {
        LaTeXRow row = LaTeXParser.Parse(@"\mathrm{sin}\,\frac{\sqrt{3}}{2} = 60^{\circ}");

        // Five items are expected in the row: \mathrm{sin} as a nested row holding one Text
        // symbol, \, as a space, the fraction with a root in its numerator, = as an operator, and
        // 60^{\circ} as a superscript whose exponent is the text symbol ∘.
        Assert.Collection(row.Items,
            item => Assert.Equal(new LaTeXSymbol("sin", LaTeXSymbolKind.Text), Assert.Single(Assert.IsType<LaTeXRow>(item).Items)),
            item => Assert.IsType<LaTeXSpace>(item),
            item =>
            {
                var fraction = Assert.IsType<LaTeXFraction>(item);
                var root = Assert.IsType<LaTeXRoot>(Assert.Single(Assert.IsType<LaTeXRow>(fraction.Numerator).Items));
                Assert.Equal(new LaTeXSymbol("3", LaTeXSymbolKind.Number), Assert.Single(Assert.IsType<LaTeXRow>(root.Radicand).Items));
            },
            item => Assert.Equal(new LaTeXSymbol("=", LaTeXSymbolKind.Operator), item),
            item =>
            {
                var script = Assert.IsType<LaTeXSuperscript>(item);
                Assert.Equal(new LaTeXSymbol("60", LaTeXSymbolKind.Number), script.Base);
                Assert.Equal(new LaTeXSymbol("∘", LaTeXSymbolKind.Text), Assert.Single(Assert.IsType<LaTeXRow>(script.Exponent).Items));
            });

        // A fraction whose last brace is never closed throws FormatException.
        Assert.Throws<FormatException>(() => LaTeXParser.Parse(@"\frac{1}{2"));
    }

    [Fact]
    public void Helper_WritesSignedTermsAndFactors()
    {
        // TrigFunctionInfo의 y절편: \left(A\right)\times 인수 + D
        Assert.Equal(@"\left(-\frac{1}{2}\right)", LaTeXHelper.FactorLaTeX(new Rational(-1, 2)));
        // A negative factor is wrapped in \left( \right), but a positive product with a radical is
        // written as a bare fraction.
        Assert.Equal(@"\frac{\sqrt{3}}{2}", LaTeXHelper.FactorLaTeX(new Rational(1, 2) * new Radical(2, 3)));
        // The exact value wins over the double when there is one. With null, the double 1.0 is
        // written as "+1". An exact zero gives an empty string even though the double is 0.3.
        Assert.Equal(@"-\frac{1}{2}", LaTeXHelper.SignedTermLaTeX(new Rational(-1, 2), -0.5));
        Assert.Equal("+1", LaTeXHelper.SignedTermLaTeX(null, 1.0));
        Assert.Equal("", LaTeXHelper.SignedTermLaTeX(Rational.Zero, 0.3));
        // π/4 ≈ 0.785398 is written with three decimals.
        Assert.Equal("0.785", LaTeXHelper.DecimalText(Math.PI / 4));
    }
}
