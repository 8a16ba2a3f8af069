using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MathCalc;

/// <summary>분자 위, 분모 아래, 사이에 분수선. 분자와 분모는 각각 MathBox라서 그 안에 다시 분수나 π를 넣을 수 있습니다.</summary>
public class FractionControl : UserControl
{
    public MathBox Numerator { get; } = new(Brushes.LightGray) { HorizontalAlignment = HorizontalAlignment.Center };

    public MathBox Denominator { get; } = new(Brushes.LightGray) { HorizontalAlignment = HorizontalAlignment.Center };

    public FractionControl()
    {
        var panel = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 2, 0) };
        panel.Children.Add(Numerator);
        panel.Children.Add(new Border { Height = 1, Background = Brushes.Black, Margin = new Thickness(0, 1, 0, 1) });
        panel.Children.Add(Denominator);
        Content = panel;
    }

    /// <summary>(분자)/(분모). 한쪽이라도 비면 MathInputException.</summary>
    internal string ToExpression()
    {
        string numerator = Numerator.BuildExpression();
        string denominator = Denominator.BuildExpression();
        // Whitespace-only input counts as empty, so "()/()" never reaches the evaluator. The
        // message is shown to the user.
        if (string.IsNullOrWhiteSpace(numerator) || string.IsNullOrWhiteSpace(denominator))
            throw new MathInputException("분수의 분자와 분모를 모두 입력하세요.");
        // Both sides are wrapped in parentheses, so 1+2 over 3 becomes (1+2)/(3) rather than
        // 1+2/3.
        return $"({numerator})/({denominator})";
    }
}
