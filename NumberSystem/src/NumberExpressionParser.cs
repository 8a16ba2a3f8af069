/*
 * Reads an angle expression into an exact INumberSystem with a recursive-descent Reader. Parse
 * checks the input is not empty, reads one Expression, and requires that no characters are left.
 * ReadExpression, ReadTerm, ReadSigned and ReadFactor follow the grammar in their comments. Every
 * method shares one cursor, _pos, and each token it consumes also swallows the spaces after it.
 * Numbers become exact Rationals with a power-of-ten denominator, and the values are combined with
 * the INumberSystem operators.
 */
using System.Numerics;

namespace NumberSystem;

/// <summary>
/// 각도 입력 문자열을 정확한 값으로 읽습니다.
/// 숫자(소수 포함), π, 괄호, + - /, 그리고 2π나 (1)/(2)π 같은 곱셈 생략을 받습니다.
/// 예: "(2π)/(3)" → 2π/3, "-(1)/(2)π" → -π/2, "22.5" → 45/2
/// </summary>
public static class NumberExpressionParser
{
    public static INumberSystem Parse(string text)
    {
        // A null input is treated as empty.
        var reader = new Reader(text ?? string.Empty);
        // The constructor has already skipped leading spaces, so input made only of whitespace is
        // also reported as empty.
        if (reader.AtEnd)
            throw new FormatException("수식이 비어 있습니다.");

        INumberSystem value = reader.ReadExpression();
        if (!reader.AtEnd)
            throw reader.Error("예상하지 못한 문자");
        return value.Simplify();
    }

    private sealed class Reader
    {
        private readonly string _text;
        private int _pos;

        public Reader(string text)
        {
            _text = text;
            // Skips leading whitespace, so AtEnd and Current see the first real character right
            // away.
            SkipSpaces();
        }

        public bool AtEnd => _pos >= _text.Length;

        /// <summary>
        /// '\0' at the end matches no token, so the loops stop without a separate end check.
        /// </summary>
        private char Current => AtEnd ? '\0' : _text[_pos];

        private void SkipSpaces()
        {
            while (!AtEnd && char.IsWhiteSpace(_text[_pos])) _pos++;
        }

        private bool Take(char ch)
        {
            if (Current != ch) return false;
            _pos++;
            // Every token eats the whitespace after it, so the other methods only ever look at a
            // real character or the end.
            SkipSpaces();
            return true;
        }

        public FormatException Error(string what)
            => new($"'{_text}'을(를) 수식으로 읽을 수 없습니다: {_pos + 1}번째 글자에 {what}.");

        // Expression := Term (('+' | '-') Term)*
        public INumberSystem ReadExpression()
        {
            INumberSystem value = ReadTerm();
            while (true)
            {
                // + and − are read left to right at the lowest precedence, so "π/2 + π" groups as
                // (π/2) + π.
                if (Take('+')) value += ReadTerm();
                else if (Take('-')) value -= ReadTerm();
                else return value;
            }
        }

        // Term := Signed ('/' Signed | Factor)*   (Factor 앞의 곱셈은 생략된 것)
        private INumberSystem ReadTerm()
        {
            INumberSystem value = ReadSigned();
            while (true)
            {
                // Division and implicit multiplication have equal precedence and group left to
                // right. So "1/2π" is (1/2)·π, not 1/(2π), and "2π/3" is (2·π)/3.
                if (Take('/')) value /= ReadSigned();
                else if (Current == 'π' || Current == '(' || Current == '.' || char.IsDigit(Current)) value *= ReadFactor();
                else return value;
            }
        }

        // Signed := '-' Signed | Factor
        private INumberSystem ReadSigned() => Take('-') ? -ReadSigned() : ReadFactor();

        // Factor := Number | 'π' | '(' Expression ')'
        private INumberSystem ReadFactor()
        {
            if (Take('π')) return new Pi();

            if (Take('('))
            {
                INumberSystem inner = ReadExpression();
                if (!Take(')')) throw Error("닫는 괄호가 없습니다");
                return inner;
            }

            return ReadNumber();
        }

        // Number := digits ['.' digits], 자릿수만큼 10의 거듭제곱 분모로 정확히 읽는다
        private INumberSystem ReadNumber()
        {
            int start = _pos;
            BigInteger digits = BigInteger.Zero;
            int fractionDigits = 0;
            bool seenPoint = false;

            // Only the first '.' is accepted, so ".5" and "5." both read. The loop stops at a
            // second point, which is rejected below.
            while (char.IsDigit(Current) || (Current == '.' && !seenPoint))
            {
                if (Current == '.') seenPoint = true;
                else
                {
                    // All digits collect into one integer. For example, "22.5" gives digits 225
                    // with fractionDigits 1, so the result is 225/10, which reduces to 45/2.
                    digits = digits * 10 + (Current - '0');
                    if (seenPoint) fractionDigits++;
                }
                _pos++;
            }

            // Fails when nothing was read, or only a lone '.'. The message depends on whether the
            // input ended or an unknown character follows.
            if (_pos - start == (seenPoint ? 1 : 0))
                throw Error(AtEnd ? "수가 빠져 있습니다" : "읽을 수 없는 문자가 있습니다");
            if (Current == '.')
                throw Error("소수점이 두 번 있습니다");

            SkipSpaces();
            return new Rational(digits, BigInteger.Pow(10, fractionDigits));
        }
    }
}
