namespace MathCalc;

/// <summary>MathBox의 입력이 수식이 되지 못할 때(빈 칸, 빈 분자/분모). Message는 사용자에게 보여 줄 문장입니다.</summary>
public class MathInputException : Exception
{
    public MathInputException(string message) : base(message) { }
}
