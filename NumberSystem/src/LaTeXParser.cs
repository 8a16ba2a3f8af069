using System.Text;

namespace NumberSystem;

/// <summary>LaTeX 기호의 종류. 그리는 쪽이 글꼴 모양과 앞뒤 간격을 정하는 데 씁니다.</summary>
public enum LaTeXSymbolKind
{
    Number,      // 숫자, 소수 (decimalPlaces가 적용됨)
    Variable,    // x, π, θ 같은 기울임꼴 문자
    Text,        // \mathrm{…}, 한글 등 바로 선 글자
    Operator,    // + - = × ≈ (앞뒤 간격)
    Punctuation, // , (뒤 간격)
}

/// <summary>LaTeX 수식을 읽은 배치 트리의 마디.</summary>
public abstract record LaTeXNode;

public sealed record LaTeXRow(IReadOnlyList<LaTeXNode> Items) : LaTeXNode;

public sealed record LaTeXSymbol(string Text, LaTeXSymbolKind Kind) : LaTeXNode;

public sealed record LaTeXFraction(LaTeXNode Numerator, LaTeXNode Denominator) : LaTeXNode;

public sealed record LaTeXRoot(LaTeXNode Radicand) : LaTeXNode;

public sealed record LaTeXSuperscript(LaTeXNode Base, LaTeXNode Exponent) : LaTeXNode;

/// <summary>글자 크기(em) 단위의 가로 간격: \, = 3/18, \; = 5/18</summary>
public sealed record LaTeXSpace(double Em) : LaTeXNode;

/// <summary>\left( … \right) 처럼 내용의 높이에 맞춰 늘어나는 괄호. "."는 보이지 않는 괄호입니다.</summary>
public sealed record LaTeXDelimited(string Left, LaTeXRow Body, string Right) : LaTeXNode;

/// <summary>
/// 이 프로그램이 만드는 LaTeX(\frac, \sqrt, ^, \mathrm, \left \right, \pi \theta \circ \times \approx \infty, \, \;)를
/// 배치 트리로 읽습니다. 모르는 명령은 FormatException입니다.
/// </summary>
public static class LaTeXParser
{
    /// <summary>
    /// ∘ and ∞ are Text so they are drawn upright, while π and θ are Variable and drawn in italic.
    /// </summary>
    private static readonly Dictionary<string, LaTeXSymbol> Symbols = new()
    {
        ["pi"] = new("π", LaTeXSymbolKind.Variable),
        ["theta"] = new("θ", LaTeXSymbolKind.Variable),
        ["circ"] = new("∘", LaTeXSymbolKind.Text),
        ["infty"] = new("∞", LaTeXSymbolKind.Text),
        ["times"] = new("×", LaTeXSymbolKind.Operator),
        ["approx"] = new("≈", LaTeXSymbolKind.Operator),
    };

    public static LaTeXRow Parse(string latex)
    {
        var reader = new Reader(latex);
        // The top-level row ends only at the end of the text, so a stray } or \right there throws.
        return reader.ReadRow(upright: false, end: Reader.End.Text);
    }

    private sealed class Reader(string text)
    {
        public enum End { Text, Brace, Right }

        private int _pos;

        /// <summary>
        /// '\0' marks the end of input. A real NUL in the text would also stop reading there.
        /// </summary>
        private char Current => _pos < text.Length ? text[_pos] : '\0';

        /// <summary>
        /// The reported position is 1-based.
        /// </summary>
        private FormatException Error(string what) => new($"LaTeX '{text}'의 {_pos + 1}번째 글자: {what}");

        public LaTeXRow ReadRow(bool upright, End end)
        {
            var items = new List<LaTeXNode>();
            while (true)
            {
                char ch = Current;
                if (ch == '\0')
                {
                    if (end != End.Text) throw Error(end == End.Brace ? "닫는 } 가 없습니다" : "\\right 가 없습니다");
                    return new LaTeXRow(items);
                }
                if (ch == '}')
                {
                    if (end != End.Brace) throw Error("여는 { 가 없습니다");
                    _pos++;
                    return new LaTeXRow(items);
                }
                if (ch == '^')
                {
                    _pos++;
                    // A ^ with nothing before it gets an empty row as its base, so "^2" still
                    // parses.
                    LaTeXNode baseNode = items.Count > 0 ? items[^1] : new LaTeXRow([]);
                    if (items.Count > 0) items.RemoveAt(items.Count - 1);
                    items.Add(new LaTeXSuperscript(baseNode, ReadArgument(upright)));
                    continue;
                }
                // \right is left unread here. The \left case skips it after ReadRow returns.
                if (ch == '\\' && IsCommand("right"))
                {
                    if (end != End.Right) throw Error("\\left 없는 \\right 입니다");
                    return new LaTeXRow(items);
                }
                if (char.IsWhiteSpace(ch))
                {
                    _pos++;
                    continue;
                }
                items.Add(ReadItem(upright));
            }
        }

        /// <summary>
        /// Checks, without moving _pos, whether the text after the backslash starts with name.
        /// </summary>
        private bool IsCommand(string name)
            => string.CompareOrdinal(text, _pos + 1, name, 0, name.Length) == 0;

        /// <summary>{…} 묶음 하나, 명령 하나, 또는 글자 하나.</summary>
        private LaTeXNode ReadArgument(bool upright)
        {
            while (char.IsWhiteSpace(Current)) _pos++;
            if (Current == '\0') throw Error("인수가 없습니다");
            return ReadItem(upright);
        }

        private LaTeXNode ReadItem(bool upright)
        {
            char ch = Current;
            if (ch == '{')
            {
                _pos++;
                return ReadRow(upright, End.Brace);
            }
            if (ch == '\\') return ReadCommand(upright);
            // Digits and points form one Number symbol, so "0.7854" stays whole for later
            // rounding.
            if (char.IsDigit(ch) || ch == '.') return new LaTeXSymbol(ReadWhile(c => char.IsDigit(c) || c == '.'), LaTeXSymbolKind.Number);
            if (char.IsLetter(ch))
            {
                // 로마자 한 글자는 변수, \mathrm 안의 글자나 한글 같은 글자는 이어서 한 낱말로 읽는다
                if (char.IsAsciiLetter(ch) && !upright)
                {
                    _pos++;
                    return new LaTeXSymbol(ch.ToString(), LaTeXSymbolKind.Variable);
                }
                // Inside \mathrm every letter joins the word. Outside it, only non-ASCII letters
                // such as Hangul do, and an ASCII letter ends the word.
                return new LaTeXSymbol(ReadWhile(c => char.IsLetter(c) && (upright || !char.IsAsciiLetter(c))), LaTeXSymbolKind.Text);
            }

            // Any other character becomes a one-character symbol. Only + - = are operators and
            // only ',' is punctuation.
            _pos++;
            LaTeXSymbolKind kind = ch switch
            {
                '+' or '-' or '=' => LaTeXSymbolKind.Operator,
                ',' => LaTeXSymbolKind.Punctuation,
                _ => LaTeXSymbolKind.Text,
            };
            return new LaTeXSymbol(ch.ToString(), kind);
        }

        private string ReadWhile(Func<char, bool> accept)
        {
            var sb = new StringBuilder();
            while (Current != '\0' && accept(Current)) sb.Append(text[_pos++]);
            return sb.ToString();
        }

        private LaTeXNode ReadCommand(bool upright)
        {
            _pos++; // '\'
            // A letter command takes the whole run of ASCII letters. Otherwise the name is the
            // single next character, as in "\," and "\;".
            string name = char.IsAsciiLetter(Current) ? ReadWhile(char.IsAsciiLetter) : text[_pos++].ToString();

            switch (name)
            {
                case ",": return new LaTeXSpace(3.0 / 18);
                case ";": return new LaTeXSpace(5.0 / 18);
                case "frac": return new LaTeXFraction(ReadArgument(upright), ReadArgument(upright));
                case "sqrt": return new LaTeXRoot(ReadArgument(upright));
                // \mathrm adds no node of its own. It only makes its argument upright.
                case "mathrm": return ReadArgument(upright: true);
                case "left":
                    string left = ReadDelimiter();
                    LaTeXRow body = ReadRow(upright, End.Right);
                    // ReadRow stopped on the backslash of \right, so the command is skipped here
                    // before the right delimiter is read.
                    _pos += "\\right".Length;
                    return new LaTeXDelimited(left, body, ReadDelimiter());
            }

            if (Symbols.TryGetValue(name, out LaTeXSymbol? symbol)) return symbol;
            throw Error($"모르는 명령 \\{name}");
        }

        private string ReadDelimiter()
        {
            while (char.IsWhiteSpace(Current)) _pos++;
            if (Current == '\0') throw Error("괄호가 없습니다");
            // "." means no visible delimiter and becomes "". The renderer gives "" a zero-size
            // box.
            return text[_pos++] == '.' ? "" : text[_pos - 1].ToString();
        }
    }
}
