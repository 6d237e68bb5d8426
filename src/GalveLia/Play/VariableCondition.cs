/*
 * Compiles an expression string once, by recursive descent, into a tree of closures that Calculate
 * then evaluates against the current story variables. The constructor drives the whole parse, and
 * _pos is a cursor shared by every parsing method. ParseLevel climbs the Levels table from the
 * loosest operators to the tightest, and ParseUnary handles prefixes, brackets, numbers and names.
 */
using System;
using System.Globalization;

namespace GalveLia.Play
{
    /// <summary>
    /// An expression over the story variables: numbers, variable names, + - * /, comparisons
    /// (== != &lt; &lt;= &gt; &gt;=), &amp;&amp; || !, and brackets, with the usual precedence.
    /// True is 1 and false 0; any value but 0 counts as true.
    /// </summary>
    public class VariableCondition
    {
        /// <summary>
        /// Binary operators from the lowest precedence up; a longer operator comes before its
        /// prefix.
        /// </summary>
        static readonly string[][] Levels =
        {
            new[] { "||" },
            new[] { "&&" },
            new[] { "==", "!=", "<=", ">=", "<", ">" },
            new[] { "+", "-" },
            new[] { "*", "/" },
        };

        /// <summary>
        /// Variables are read on each call, so one parsed condition can be reused as values change.
        /// </summary>
        readonly Func<VariablesManager, float> _calculate;

        readonly string _text;
        /// <summary>
        /// Only meaningful while the constructor runs; the parsing methods move it forward past
        /// what they consume.
        /// </summary>
        int _pos;

        VariableCondition(string text)
        {
            _text = text;
            _calculate = ParseLevel(0);
            SkipSpaces();
            // Text left after a full parse is an error: "a b" parses "a", then stops at 'b'.
            if (_pos < _text.Length)
                throw new FormatException("Unexpected '" + _text[_pos] + "' in expression: " + _text);
        }

        /// <summary>
        /// Throws FormatException on a malformed expression.
        /// </summary>
        public static VariableCondition Parse(string text)
        {
            return new VariableCondition(text);
        }

        public float Calculate(VariablesManager manager)
        {
            return _calculate(manager);
        }

        Func<VariablesManager, float> ParseLevel(int level)
        {
            // Past the tightest binary level, an operand is a unary or primary term.
            if (level == Levels.Length)
                return ParseUnary();

            var left = ParseLevel(level + 1);
            string op;
            // The loop makes each level left-associative: "8-2-1" builds (8-2)-1 = 5.
            while ((op = MatchAny(Levels[level])) != null)
            {
                // The copies matter: the lambda would otherwise capture left and op themselves,
                // and left is reassigned to that lambda, so it would call itself.
                var l = left;
                var r = ParseLevel(level + 1);
                var o = op;
                left = m => Apply(o, l(m), r(m));
            }
            return left;
        }

        Func<VariablesManager, float> ParseUnary()
        {
            if (MatchAny("!") != null)
            {
                var operand = ParseUnary();
                // Logical not: 0 gives 1, any other value gives 0.
                return m => operand(m) == 0f ? 1f : 0f;
            }
            if (MatchAny("-") != null)
            {
                var operand = ParseUnary();
                // Unary minus binds tighter than any binary operator, so "-a*b" is (-a)*b.
                return m => -operand(m);
            }
            if (MatchAny("(") != null)
            {
                var inner = ParseLevel(0);
                if (MatchAny(")") == null)
                    throw new FormatException("Missing ')' in expression: " + _text);
                return inner;
            }

            var start = _pos;
            if (_pos < _text.Length && (char.IsDigit(_text[_pos]) || _text[_pos] == '.'))
            {
                while (_pos < _text.Length && (char.IsDigit(_text[_pos]) || _text[_pos] == '.'))
                    _pos++;
                // Invariant culture makes '.' the decimal point whatever the device locale is.
                var number = float.Parse(_text.Substring(start, _pos - start), CultureInfo.InvariantCulture);
                return m => number;
            }
            if (_pos < _text.Length && (char.IsLetter(_text[_pos]) || _text[_pos] == '_'))
            {
                // After the first letter or underscore, dots are allowed, so a name like "ch1.met"
                // is one variable.
                while (_pos < _text.Length && (char.IsLetterOrDigit(_text[_pos]) || _text[_pos] == '_' || _text[_pos] == '.'))
                    _pos++;
                var name = _text.Substring(start, _pos - start);
                return m => m.GetValue(name);
            }
            throw new FormatException("Expected a number, a variable or '(' at " + _pos + " in expression: " + _text);
        }

        /// <summary>
        /// Skips spaces and takes the first of the operators that the text goes on with, or null.
        /// </summary>
        string MatchAny(params string[] ops)
        {
            SkipSpaces();
            foreach (var op in ops)
            {
                // Comparing at _pos near the end of the text never matches an operator longer than
                // what remains. Trying "<=" before "<" keeps "a<=b" from reading as "<" followed
                // by "=".
                if (string.CompareOrdinal(_text, _pos, op, 0, op.Length) == 0)
                {
                    _pos += op.Length;
                    return op;
                }
            }
            return null;
        }

        void SkipSpaces()
        {
            while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
                _pos++;
        }

        static float Apply(string op, float a, float b)
        {
            switch (op)
            {
                // Both sides are already evaluated before Apply is called, so || and && do not
                // short-circuit.
                case "||": return a != 0f || b != 0f ? 1f : 0f;
                case "&&": return a != 0f && b != 0f ? 1f : 0f;
                case "==": return a == b ? 1f : 0f;
                case "!=": return a != b ? 1f : 0f;
                case "<=": return a <= b ? 1f : 0f;
                case ">=": return a >= b ? 1f : 0f;
                case "<": return a < b ? 1f : 0f;
                case ">": return a > b ? 1f : 0f;
                case "+": return a + b;
                case "-": return a - b;
                case "*": return a * b;
                // Only "/" reaches here; float division by 0 gives infinity or NaN rather than
                // throwing.
                default: return a / b;
            }
        }
    }
}
