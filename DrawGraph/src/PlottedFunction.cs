using System.Windows.Media;

namespace DrawGraph;

/// <summary>CoordinatePlane에 그릴 함수와 그 선 모양.</summary>
public sealed class PlottedFunction
{
    public FunctionData Data { get; }
    public Brush Stroke { get; }
    public double Thickness { get; }

    /// <summary>점선 모양. null이면 실선입니다.</summary>
    public DoubleCollection? DashArray { get; }

    public PlottedFunction(FunctionData data, Brush stroke, double thickness, DoubleCollection? dashArray = null)
    {
        Data = data;
        Stroke = stroke;
        Thickness = thickness;
        DashArray = dashArray;
    }
}

/// <summary>CoordinatePlane의 동작 설정.</summary>
public sealed class CoordinatePlaneOptions
{
    /// <summary>클릭한 곳에 표시점(Marker)을 더할지 여부.</summary>
    public bool AddMarkerOnClick { get; set; } = true;
}
