using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace MathCalc;

/// <summary>
/// 글자 칸(TextBox)들 사이에 분수 같은 컨트롤을 끼워 넣는 수식 입력 상자. 처음에는 빈 칸 하나입니다.
/// ToExpression()은 칸과 컨트롤을 차례로 이어 NumberExpressionParser가 읽는 글자로 만듭니다: 2, 분수(1/3), π → 2(1)/(3)π
/// </summary>
public class MathBox : UserControl
{
    private readonly StackPanel _items = new() { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };

    public MathBox() : this(Brushes.Gray) { }

    internal MathBox(Brush frame)
    {
        Content = new Border
        {
            BorderBrush = frame,
            BorderThickness = new Thickness(1),
            Background = Brushes.White,
            Padding = new Thickness(2),
            Child = _items,
        };
        Clear();
    }

    /// <summary>첫 칸. Clear와 InsertControlAt은 맨 앞에 늘 칸을 남깁니다.</summary>
    internal TextBox FirstSegment => (TextBox)_items.Children[0];

    /// <summary>입력을 수식 글자로 만듭니다. 비어 있거나 분수의 한쪽이 비면 MathInputException.</summary>
    public string ToExpression()
    {
        string expression = BuildExpression();
        if (string.IsNullOrWhiteSpace(expression))
            throw new MathInputException("입력된 값이 없습니다.");
        return expression;
    }

    internal string BuildExpression()
    {
        var text = new System.Text.StringBuilder();
        foreach (UIElement item in _items.Children)
        {
            if (item is TextBox segment) text.Append(segment.Text);
            else if (item is FractionControl fraction) text.Append(fraction.ToExpression());
        }
        return text.ToString();
    }

    /// <summary>segment를 캐럿 위치에서 둘로 나누고 그 사이에 control을 넣은 뒤, control 안으로 포커스를 옮깁니다.</summary>
    public void InsertControlAt(TextBox segment, UIElement control)
    {
        int index = _items.Children.IndexOf(segment);
        int caret = segment.CaretIndex;
        string after = segment.Text[caret..];
        segment.Text = segment.Text[..caret];

        _items.Children.Insert(index + 1, control);
        _items.Children.Insert(index + 2, CreateSegment(after));
        FocusLater(control is FractionControl fraction ? fraction.Numerator.FirstSegment : control);
    }

    /// <summary>segment의 캐럿 위치에 text를 넣고 캐럿을 그 뒤에 둡니다.</summary>
    public void InsertTextAt(TextBox segment, string text)
    {
        int caret = segment.CaretIndex;
        segment.Text = segment.Text.Insert(caret, text);
        segment.CaretIndex = caret + text.Length;
        FocusLater(segment);
    }

    /// <summary>빈 칸 하나로 되돌립니다.</summary>
    public void Clear()
    {
        _items.Children.Clear();
        _items.Children.Add(CreateSegment(string.Empty));
    }

    public void FocusFirst() => FocusLater(FirstSegment);

    private TextBox CreateSegment(string text)
    {
        var segment = new TextBox
        {
            Text = text,
            Tag = this,
            MinWidth = 8,
            BorderThickness = new Thickness(0),
            Background = Brushes.Transparent,
            VerticalAlignment = VerticalAlignment.Center,
        };
        segment.GotKeyboardFocus += (_, _) => MathEditorState.FocusedSegment = segment;
        return segment;
    }

    /// <summary>막 넣은 요소는 배치가 끝나야 포커스를 받을 수 있으므로 그 뒤로 미룹니다.</summary>
    private void FocusLater(UIElement element)
        => Dispatcher.BeginInvoke(DispatcherPriority.Loaded, () => element.Focus());
}
