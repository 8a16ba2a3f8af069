namespace Trigonometry;

/// <summary>
/// 각도를 어떠한 방식으로 생각할 것인지 정의합니다. (물리적인 개념이 아닌, 반환값을 결정하는 개념입니다.)
/// </summary>
public enum AngleMode
{
    /// <summary>
    /// 각도를 라디안 단위로 반환합니다.
    /// </summary>
    Radian,
    /// <summary>
    /// 각도를 도 단위로 반환합니다.
    /// </summary>
    Degree,
    /// <summary>
    /// 각도 값이 n*π (라디안) (n: rational) 의 형태로의 값을 가진 경우 n만 반환합니다.
    /// </summary>
    PiRadian,
}

/// <summary>
/// 점이 위치한 사분면 또는 축을 나타냅니다.
/// </summary>
public enum Quadrant
{
    /// <summary>
    /// GetQuadrant returns these whenever either component is zero, before testing any signs.
    /// </summary>
    Origin,
    OnXAxis,
    OnYAxis,
    First,
    Second,
    Third,
    Fourth,
}

public enum SpecialAngleValidity
{
    /// <summary>
    /// Listed in the order the constructor checks; the first failing check decides the value.
    /// </summary>
    Valid,
    NotIntegerDegree,
    NotMultipleOfFifteen,
    NotInReferenceAngleSet,   // 0/30/45/60/90 집합에 속하지 않는 경우
}

public enum TrigInputValidity
{
    Valid,
    OriginUndefined,   // cos/sin/tan 이 모두 0/0 등 정의되지 않음
    ParseFailed,
}
