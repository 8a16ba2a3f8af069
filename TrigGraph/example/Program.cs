/*
 * A WPF example that plots f(x) = 2·sin(x/2 + π/3) on a TrigFunctionPlane. It shows the plane's
 * computed info in a side panel. Main sets each parameter twice: as a double, and as an exact
 * NumberSystem value. It also lays out the window and subscribes ShowInfo to InfoChanged, so the
 * panel is rebuilt each time the plane reports new info. UpdateCoordinate is first called when the
 * window has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using NumberSystem;
using TrigGraph;

namespace TrigGraphExample;

/// <summary>
/// f(x) = 2·sin(x/2 + π/3) 하나를 TrigFunctionPlane에 그리고, 옆에 그 계산 결과(Info)를 보여 주는 예제.
/// 평면을 끌거나 휠을 굴리면 다시 그려지고 InfoChanged로 결과도 새로 바뀝니다. Windows에서 실행됩니다.
/// </summary>
internal static class Program
{
    /// <summary>
    /// WPF windows must run on a single-threaded apartment thread.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        var plane = new TrigFunctionPlane(800, 500, new Point(100, 250))
        {
            FunctionKind = TrigFunctionKind.Sin,
            A = 2,
            AExact = new Rational(2),
            B = 0.5,
            BExact = new Rational(1, 2),
            C = Math.PI / 3,
            CExact = new Rational(1, 3) * new Pi(),
            D = 0,
            DExact = Rational.Zero,
            XCanvasInterval = 50,
            YCanvasInterval = 50,
        };

        var infoPanel = new StackPanel { Margin = new Thickness(12), MinWidth = 280 };
        // The handler reads plane.Info at event time, so it always shows the latest results.
        plane.InfoChanged += (_, _) => ShowInfo(plane.Info, infoPanel);

        var root = new DockPanel();
        DockPanel.SetDock(infoPanel, Dock.Right);
        // The docked panel is added before the plane. DockPanel fills the remaining space with its
        // last child, so the plane takes everything left of the panel.
        root.Children.Add(infoPanel);
        root.Children.Add(plane);

        var window = new Window { Title = "TrigGraph 예제", Width = 1140, Height = 560, Content = root };
        window.Loaded += (_, _) => plane.UpdateCoordinate();
        new Application().Run(window);
    }

    private static void ShowInfo(TrigFunctionInfo info, StackPanel panel)
    {
        // The panel is rebuilt from scratch on each event, so repeated events do not pile up
        // children.
        panel.Children.Clear();
        // The formula line is a fixed string that matches the values set in Main. It does not read
        // the plane's parameters.
        panel.Children.Add(LaTexRenderer.Render(@"f(x) = 2\,\mathrm{sin}\left(\frac{1}{2}x+\frac{\pi}{3}\right)", 18));
        panel.Children.Add(info.PeriodVisual);
        panel.Children.Add(info.MiddleLineVisual);
        panel.Children.Add(info.YInterceptVisual);

        panel.Children.Add(new TextBlock { Text = "x절편", Margin = new Thickness(0, 8, 0, 0) });
        foreach (FrameworkElement intercept in info.XInterceptVisuals)
            panel.Children.Add(intercept);

        // An empty list shows the word for "none" instead of an empty line.
        string asymptotes = info.AsymptoteTexts.Count == 0 ? "없음" : string.Join(", ", info.AsymptoteTexts);
        panel.Children.Add(new TextBlock { Text = "점근선: " + asymptotes, Margin = new Thickness(0, 8, 0, 0) });
    }
}
