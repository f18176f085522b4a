/*
 * Holds a literal parsed from a statement and converts it on demand to whatever type an expression
 * asks for. Each public constructor fixes valueType through the private one and precomputes the
 * text form. Ints and floats share one float field, and the int flag decides only the type and how
 * the text looks.
 */
using System.Globalization;

namespace DG.Outspoken.Core.DeStringParser.StringExpressionSystem
{
    /// <summary>A literal value inside a statement: true/false, a number or a "string"</summary>
    internal class SEValue : SEMember
    {
        public readonly SEValueType valueType;
        readonly bool _boolVal;
        readonly float _floatVal;
        readonly string _stringVal;

        public bool isNumber { get { return valueType == SEValueType.Int || valueType == SEValueType.Float; } }

        public SEValue(SEStatement statement, int startIndex, int endIndex, bool value)
            : this(statement, startIndex, endIndex, SEValueType.Bool)
        {
            _boolVal = value;
            _stringVal = value.ToString();
        }
        public SEValue(SEStatement statement, int startIndex, int endIndex, float value, bool isInt)
            : this(statement, startIndex, endIndex, isInt ? SEValueType.Int : SEValueType.Float)
        {
            _floatVal = value;
            // Ints print without decimals, so 12 gives "12". Floats use the invariant culture, so
            // 1.5 gives "1.5" under any locale.
            _stringVal = isInt ? ((int)value).ToString() : value.ToString(CultureInfo.InvariantCulture);
        }
        public SEValue(SEStatement statement, int startIndex, int endIndex, string value)
            : this(statement, startIndex, endIndex, SEValueType.String)
        {
            _stringVal = value;
        }
        SEValue(SEStatement statement, int startIndex, int endIndex, SEValueType valueType) : base(statement, SEMemberType.Value, startIndex, endIndex)
        {
            this.valueType = valueType;
        }

        public override bool GetBool()
        {
            switch (valueType) {
                case SEValueType.Bool: return _boolVal;
                case SEValueType.String:
                    bool b;
                    // A string is TRUE only if it parses as a true bool, in any letter case.
                    // Anything else is FALSE.
                    return bool.TryParse(_stringVal, out b) && b;
                // Numbers are truncated before the comparison, so 1.7 counts as TRUE while 2 and
                // 0.5 count as FALSE.
                default: return (int)_floatVal == 1;
            }
        }

        public override int GetInt()
        {
            switch (valueType) {
                case SEValueType.Bool: return _boolVal ? 1 : 0;
                case SEValueType.String:
                    int n;
                    int.TryParse(_stringVal, NumberStyles.Integer, CultureInfo.InvariantCulture, out n);
                    // A string that isn't an invariant integer yields 0, because TryParse leaves 0
                    // on failure. This includes "2.5".
                    return n;
                // Truncates toward zero: 2.9 gives 2 and -1.5 gives -1.
                default: return (int)_floatVal;
            }
        }

        public override float GetFloat()
        {
            switch (valueType) {
                case SEValueType.Bool: return _boolVal ? 1 : 0;
                case SEValueType.String:
                    float n;
                    float.TryParse(_stringVal, NumberStyles.Float, CultureInfo.InvariantCulture, out n);
                    return n;
                default: return _floatVal;
            }
        }

        public override string GetString(bool ignoreMissingWarning = false)
        {
            return _stringVal;
        }
    }
}
