/*
 * Checks that FunctionData turns expression text into a function that can be evaluated at a given
 * x. Evaluate is expected to return null outside the given domain or where the result is not real,
 * and bad text is expected to throw FormatException when the object is built. Trace is expected to
 * include the domain ends and to split the curve where tan has an asymptote.
 */
using DrawGraph;

namespace Tests;

public class FunctionDataTests
{
    [Fact]
    public void Evaluate_ReadsTheCodesExpressions()
    {
        var upper = new FunctionData("sqrt(1-x^2)", -1.0, 1.0, FunctionSamplingMode.AdaptiveZoom, 1.0);
        var lower = new FunctionData("-sqrt(1-x^2)", -1.0, 1.0, FunctionSamplingMode.AdaptiveZoom, 1.0);
        // At x = 0.6, 1 - 0.36 = 0.64 and its root is 0.8; the last argument is the number of
        // decimal places compared.
        Assert.Equal(0.8, upper.Evaluate(0.6)!.Value, 12);
        Assert.Equal(-0.8, lower.Evaluate(0.6)!.Value, 12);

        // TrigFunctionPlane이 만드는 꼴, 음수 인수는 "+-"가 된다
        var shifted = new FunctionData("2*sin(0.5*x+-1)+-1");
        // At x = 2: 0.5*2 + -1 = 0, sin(0) = 0, then 2*0 + -1 = -1.
        Assert.Equal(-1.0, shifted.Evaluate(2.0)!.Value, 12);
        // Text in E notation must be read as a number; cos(0) = 1, so the expected value is 1e-5.
        Assert.Equal(1e-5 * Math.Cos(0), new FunctionData("1E-05*cos(x)").Evaluate(0)!.Value, 15);
    }

    [Fact]
    public void Evaluate_GivesNoValueOutsideDomainOrWhenNotReal()
    {
        var upper = new FunctionData("sqrt(1-x^2)", -1.0, 1.0);
        // 1.5 lies outside the domain [-1, 1], so there is no value even before the root is taken.
        Assert.Null(upper.Evaluate(1.5));
        // No domain is given here, but 1 - 4 = -3 under the root is not real, so the result is
        // still null.
        Assert.Null(new FunctionData("sqrt(1-x^2)").Evaluate(2.0));
        Assert.Throws<FormatException>(() => new FunctionData("sin(x"));
        Assert.Throws<FormatException>(() => new FunctionData("log(x)"));
    }

    [Fact]
    public void Trace_IncludesDomainEndsAndBreaksAtAsymptotes()
    {
        var upper = new FunctionData("sqrt(1-x^2)", -1.0, 1.0, FunctionSamplingMode.AdaptiveZoom, 1.0);
        // The trace covers [-3, 3], wider than the domain, yet gives one piece whose ends fall
        // exactly on (-1, 0) and (1, 0).
        var piece = Assert.Single(upper.Trace(-3, 3, 100, 100));
        Assert.Equal((-1.0, 0.0), piece[0]);
        Assert.Equal((1.0, 0.0), piece[^1]);

        var tan = new FunctionData("tan(x)", FunctionSamplingMode.AdaptiveZoom, 1.0);
        var pieces = tan.Trace(0, Math.PI, 10, 10);
        // tan has an asymptote at π/2 inside [0, π], so the curve is split in two, one piece on
        // each side of π/2.
        Assert.Equal(2, pieces.Count);
        Assert.True(pieces[0][^1].X <= Math.PI / 2 && pieces[1][0].X > Math.PI / 2);
    }
}
