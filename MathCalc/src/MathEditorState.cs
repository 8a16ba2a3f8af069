using System.Windows.Controls;

namespace MathCalc;

/// <summary>여러 MathBox가 함께 쓰는 편집 상태.</summary>
public static class MathEditorState
{
    /// <summary>
    /// 마지막으로 키보드 포커스를 받은 칸. 분수·π 버튼을 눌러 포커스가 버튼으로 옮겨 가도 그대로 남으므로,
    /// 버튼은 이 칸의 Tag(그 칸을 가진 MathBox)에 넣을 곳을 묻습니다.
    /// </summary>
    public static TextBox? FocusedSegment { get; internal set; }
}
