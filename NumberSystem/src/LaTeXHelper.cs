using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace NumberSystem;

/// <summary>
/// 계산 결과를 LaTeX 조각으로 만들고, 이름표와 함께 그리는 도우미.
/// </summary>
public static class LaTeXHelper
{
    /// <summary>소수 셋째 자리까지, 문화권과 관계없이 '.'으로: 12.5663… → 12.566</summary>
    public static string DecimalText(double value) => value.ToString("0.###", CultureInfo.InvariantCulture);

    /// <summary>앞에 일반 글자 이름표(한글 가능)를 둔 수식: "주기 = " + \frac{3\pi}{2}</summary>
    public static FrameworkElement LabeledLaTeX(string label, string latex, double fontSize = 13)
    {
        var panel = new StackPanel { Orientation = Orientation.Horizontal };
        if (label.Length > 0)
        {
            TextBlock text = LaTexRenderer.CreateMeasuredText(label, fontSize);
            text.VerticalAlignment = VerticalAlignment.Center;
            panel.Children.Add(text);
        }

        var formula = LaTexRenderer.Render(latex, fontSize, decimalPlaces: 3);
        formula.VerticalAlignment = VerticalAlignment.Center;
        panel.Children.Add(formula);
        return panel;
    }

    /// <summary>곱의 한 인수. 음수는 괄호로 묶습니다: -1/2 → \left(-\frac{1}{2}\right)</summary>
    public static string FactorLaTeX(INumberSystem value)
        => value.IsNegative ? $@"\left({value.ToLaTeX()}\right)" : value.ToLaTeX();

    /// <summary>
    /// 더하는 항 "+ D". 정확한 값이 있으면 그것을, 없으면 근사값을 씁니다.
    /// 0이면 빈 문자열, 음수이면 "-|D|": 1 → +1, -1/2 → -\frac{1}{2}
    /// </summary>
    public static string SignedTermLaTeX(INumberSystem? exact, double approx)
    {
        if (exact is not null)
        {
            INumberSystem value = exact.Simplify();
            if (value.IsZero) return string.Empty;
            return value.IsNegative ? "-" + (-value).ToLaTeX() : "+" + value.ToLaTeX();
        }

        if (approx == 0) return string.Empty;
        return approx < 0 ? "-" + DecimalText(-approx) : "+" + DecimalText(approx);
    }
}
