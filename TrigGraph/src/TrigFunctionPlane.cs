using System.Globalization;
using System.Windows;
using System.Windows.Media;
using DrawGraph;
using NumberSystem;

namespace TrigGraph;

public enum TrigFunctionKind
{
    Sin,
    Cos,
    Tan,
}

public class TrigFunctionPlane : CoordinatePlane
{
    /// <summary>그릴 삼각함수의 종류.</summary>
    public TrigFunctionKind FunctionKind { get; set; } = TrigFunctionKind.Sin;

    public double A { get; set; } = 1;
    public double B { get; set; } = 1;

    /// <summary>
    /// f(x)=A*sin(Bx+C)+D의 위상 상수 C(라디안).
    /// 정확한 값은 <see cref="CExact"/>에 따로 둔다.
    /// </summary>
    public double C { get; set; } = 0;

    public double D { get; set; } = 0;

    public Brush CurveStroke { get; set; } = Brushes.SteelBlue;
    public double CurveThickness { get; set; } = 2;

    /// <summary>
    /// 이 함수의 계산 결과(주기/중심선/y절편/x절편/점근선).
    /// <see cref="UpdateCoordinate"/>를 호출할 때마다 TrigFunctionInfo.Compute(this)로 다시 계산된다.
    /// </summary>
    public TrigFunctionInfo Info { get; private set; } = TrigFunctionInfo.Empty;

    /// <summary>
    /// This is raised on every UpdateCoordinate, even when nothing changed.
    /// </summary>
    public event EventHandler InfoChanged;

    public TrigFunctionPlane(
        double width,
        double height,
        Point origin,
        bool isMovable = true,
        bool isResizable = true,
        double axisRatio = 1)
        : base(width, height, origin, isMovable, isResizable, axisRatio)
    {
    }

    /// <summary>
    /// This class never syncs the exact values with A to D. A null exact value leaves only the
    /// double for TrigFunctionInfo to use.
    /// </summary>
    public INumberSystem AExact
    {
        get; set;
    }

    public INumberSystem BExact
    {
        get; set;
    }

    public INumberSystem CExact
    {
        get; set;
    }

    public INumberSystem DExact
    {
        get; set;
    }

    /// <summary>정의역의 시작. null이면 보이는 x 범위 전체를 쓴다.</summary>
    public double? DomainStart { get; set; }

    /// <summary>정의역의 끝. null이면 보이는 x 범위 전체를 쓴다.</summary>
    public double? DomainEnd { get; set; }

    /// <summary>
    /// 곡선을 다시 만들고 좌표평면을 갱신한 뒤, 계산 결과와 눈금을 새로 만든다.
    /// </summary>
    public override void UpdateCoordinate()
    {
        // The curve is rebuilt before the base update. Info is set before InfoChanged fires, so
        // handlers read the new results. Ticks come last so they draw over the base grid.
        RebuildCurve();
        base.UpdateCoordinate();
        this.Info = TrigFunctionInfo.Compute(this);
        InfoChanged?.Invoke(this, EventArgs.Empty);
        TrigAxisTickBuilder.DrawQuarterPeriodTicks(this);
    }

    private void RebuildCurve()
    {
        // Clearing first keeps exactly one curve in Functions.
        Functions.Clear();
        Functions.Add(new PlottedFunction(BuildFunctionData(), CurveStroke, CurveThickness, null));
    }

    private FunctionData BuildFunctionData()
    {
        string functionName = FunctionKind switch
        {
            TrigFunctionKind.Sin => "sin",
            TrigFunctionKind.Cos => "cos",
            _ => "tan",
        };

        // InvariantCulture keeps '.' as the decimal separator in the expression. Example: A = 2, B
        // = 0.5, C = 0, D = 1 with sin gives "2*sin(0.5*x+0)+1".
        string expression =
            $"{A.ToString(CultureInfo.InvariantCulture)}" +
            $"*{functionName}" +
            $"({B.ToString(CultureInfo.InvariantCulture)}" +
            $"*x+{C.ToString(CultureInfo.InvariantCulture)})" +
            $"+{D.ToString(CultureInfo.InvariantCulture)}";

        // The domain applies only when both ends are set; a single end is ignored.
        return DomainStart.HasValue && DomainEnd.HasValue
            ? new FunctionData(expression, DomainStart.Value, DomainEnd.Value)
            : new FunctionData(expression);
    }
}
