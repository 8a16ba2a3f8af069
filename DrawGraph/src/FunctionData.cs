using System.Globalization;

namespace DrawGraph;

/// <summary>함수 그래프의 표본을 어떻게 뽑을지 정합니다.</summary>
public enum FunctionSamplingMode
{
    /// <summary>그리는 범위 전체에 정해진 개수의 표본. 뒤의 수는 표본 개수입니다.</summary>
    FixedCount,

    /// <summary>화면에 보이는 픽셀 수를 따라가는 표본. 뒤의 수는 픽셀당 표본 수라서 어느 배율에서도 곡선이 매끄럽습니다.</summary>
    AdaptiveZoom,
}

/// <summary>
/// x에 대한 식 하나와 그 정의역, 표본 뽑는 방식.
/// 식: 수(1.5, 1E-05), x, + - * / ^, 부호 -, 괄호, sin cos tan sqrt. 예: "2*sin(0.5*x+-1)+1", "sqrt(1-x^2)"
/// </summary>
public sealed class FunctionData
{
    private const int DefaultSampleCount = 1000;
    /// <summary>이웃한 표본 사이 값이 이만큼(px) 넘게 뛰면 끊긴 곳인지 가운데 값으로 확인합니다.</summary>
    private const double JumpCheckPixels = 4;

    private readonly Func<double, double> _function;

    /// <summary>정의역의 양 끝(포함). null이면 보이는 범위 전체입니다.</summary>
    public double? Start { get; }
    public double? End { get; }

    public FunctionSamplingMode Mode { get; }
    public double Density { get; }

    public FunctionData(string expression)
        : this(expression, null, null, FunctionSamplingMode.FixedCount, DefaultSampleCount) { }

    public FunctionData(string expression, double start, double end)
        : this(expression, start, end, FunctionSamplingMode.FixedCount, DefaultSampleCount) { }

    public FunctionData(string expression, double start, double end, FunctionSamplingMode mode, double density)
        : this(expression, (double?)start, end, mode, density) { }

    public FunctionData(string expression, FunctionSamplingMode mode, double density)
        : this(expression, null, null, mode, density) { }

    private FunctionData(string expression, double? start, double? end, FunctionSamplingMode mode, double density)
    {
        Start = start;
        End = end;
        Mode = mode;
        Density = density;
        _function = new Parser(expression).Compile();
    }

    /// <summary>f(x). 정의역 밖이거나 실수가 아니거나(√음수) 유한하지 않으면 null.</summary>
    public double? Evaluate(double x)
    {
        if (x < Start || x > End) return null;
        double y = _function(x);
        return double.IsFinite(y) ? y : null;
    }

    /// <summary>
    /// 보이는 x 범위(정의역과 겹치는 곳, 양 끝 포함)에서 표본을 뽑아 이어 그릴 조각들로 나눕니다.
    /// 값이 없는 곳과, 가운데 값이 양 끝 사이에 없는 큰 도약(tan의 점근선)에서 끊습니다.
    /// </summary>
    public IReadOnlyList<IReadOnlyList<(double X, double Y)>> Trace(
        double visibleStart, double visibleEnd, double xPixelsPerUnit, double yPixelsPerUnit)
    {
        var pieces = new List<IReadOnlyList<(double X, double Y)>>();
        double from = Math.Max(visibleStart, Start ?? visibleStart);
        double to = Math.Min(visibleEnd, End ?? visibleEnd);
        if (!(to >= from)) return pieces;

        double samples = Mode == FunctionSamplingMode.AdaptiveZoom ? (to - from) * xPixelsPerUnit * Density : Density;
        int count = (int)Math.Clamp(Math.Ceiling(samples), 1, 100_000);

        List<(double X, double Y)>? current = null;
        for (int i = 0; i <= count; i++)
        {
            double x = i == count ? to : from + (to - from) * i / count;
            if (Evaluate(x) is not double y)
            {
                current = null;
                continue;
            }

            if (current is not null && !IsConnected(current[^1], (x, y), JumpCheckPixels / yPixelsPerUnit))
                current = null;
            if (current is null)
            {
                current = new List<(double X, double Y)>();
                pieces.Add(current);
            }
            current.Add((x, y));
        }

        return pieces;
    }

    private bool IsConnected((double X, double Y) a, (double X, double Y) b, double smallJump)
    {
        if (Math.Abs(b.Y - a.Y) <= smallJump) return true;
        return Evaluate((a.X + b.X) / 2) is double middle
            && middle >= Math.Min(a.Y, b.Y) && middle <= Math.Max(a.Y, b.Y);
    }

    /// <summary>식을 재귀 하강으로 읽어 x → y 함수로 만듭니다. 잘못된 식은 FormatException.</summary>
    private sealed class Parser(string text)
    {
        private int _pos;

        private char Current
        {
            get
            {
                while (_pos < text.Length && char.IsWhiteSpace(text[_pos])) _pos++;
                return _pos < text.Length ? text[_pos] : '\0';
            }
        }

        private FormatException Error(string what) => new($"식 '{text}'의 {_pos + 1}번째 글자: {what}");

        private bool Take(char ch)
        {
            if (Current != ch) return false;
            _pos++;
            return true;
        }

        public Func<double, double> Compile()
        {
            Func<double, double> f = ParseSum();
            if (Current != '\0') throw Error("예상하지 못한 문자");
            return f;
        }

        // Sum := Product (('+' | '-') Product)*
        private Func<double, double> ParseSum()
        {
            Func<double, double> left = ParseProduct();
            while (true)
            {
                Func<double, double> l = left;
                if (Take('+')) { var r = ParseProduct(); left = x => l(x) + r(x); }
                else if (Take('-')) { var r = ParseProduct(); left = x => l(x) - r(x); }
                else return left;
            }
        }

        // Product := Unary (('*' | '/') Unary)*
        private Func<double, double> ParseProduct()
        {
            Func<double, double> left = ParseUnary();
            while (true)
            {
                Func<double, double> l = left;
                if (Take('*')) { var r = ParseUnary(); left = x => l(x) * r(x); }
                else if (Take('/')) { var r = ParseUnary(); left = x => l(x) / r(x); }
                else return left;
            }
        }

        // Unary := ('-' | '+') Unary | Power      (-x^2 = -(x^2))
        private Func<double, double> ParseUnary()
        {
            if (Take('-')) { var f = ParseUnary(); return x => -f(x); }
            if (Take('+')) return ParseUnary();
            return ParsePower();
        }

        // Power := Primary ['^' Unary]
        private Func<double, double> ParsePower()
        {
            Func<double, double> b = ParsePrimary();
            if (!Take('^')) return b;
            Func<double, double> e = ParseUnary();
            return x => Math.Pow(b(x), e(x));
        }

        // Primary := Number | x | name '(' Sum ')' | '(' Sum ')'
        private Func<double, double> ParsePrimary()
        {
            char ch = Current;
            if (Take('('))
            {
                Func<double, double> inner = ParseSum();
                if (!Take(')')) throw Error("닫는 괄호가 없습니다");
                return inner;
            }

            if (char.IsDigit(ch) || ch == '.') return ParseNumber();

            if (!char.IsAsciiLetter(ch)) throw Error(ch == '\0' ? "식이 끝났습니다" : $"'{ch}'를 읽을 수 없습니다");
            int start = _pos;
            while (_pos < text.Length && char.IsAsciiLetter(text[_pos])) _pos++;
            string name = text[start.._pos];
            if (name == "x") return x => x;

            Func<double, double> function = name switch
            {
                "sin" => Math.Sin,
                "cos" => Math.Cos,
                "tan" => Math.Tan,
                "sqrt" => Math.Sqrt,
                _ => throw Error($"모르는 이름 '{name}'"),
            };
            if (!Take('(')) throw Error($"{name} 뒤에 괄호가 없습니다");
            Func<double, double> argument = ParseSum();
            if (!Take(')')) throw Error("닫는 괄호가 없습니다");
            return x => function(argument(x));
        }

        // Number := digits ['.' digits] [('E' | 'e') ['+' | '-'] digits]
        private Func<double, double> ParseNumber()
        {
            int start = _pos;
            while (_pos < text.Length && (char.IsDigit(text[_pos]) || text[_pos] == '.')) _pos++;
            if (_pos < text.Length && text[_pos] is 'E' or 'e')
            {
                _pos++;
                if (_pos < text.Length && text[_pos] is '+' or '-') _pos++;
                while (_pos < text.Length && char.IsDigit(text[_pos])) _pos++;
            }

            string number = text[start.._pos];
            if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                throw Error($"수 '{number}'를 읽을 수 없습니다");
            return _ => value;
        }
    }
}
