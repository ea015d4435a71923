/*
 * Compares two string operands. StringCompareCondition holds the operator and operand definitions
 * and reports the instance key matching its "ct_string" registration. StringCompareWatcher watches
 * both operands, recomputes on every change and raises ValueChanged only when the boolean result
 * differs. Null operands are treated as empty strings, and both sides are Unicode-normalized
 * before comparing.
 */
using Autofac;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;
using System;

namespace GardeLor.App.Core.Model.Definition.Logic.Conditions
{
    [ValueTypeBase.Implementation("ct_string", typeof(StringCompareWatcher))]
    public class StringCompareCondition : ValueTypeBase
    {
        public enum OperationEnum
        {
            Eq,
            Ne,
            Gt,
            Ge,
            Lt,
            Le,
            Contains,
            StartsWith,
            EndsWith,
            Match
        }

        public OperationEnum Op { get; set; }
        public ValueTypeBase Left { get; set; }
        public ValueTypeBase Right { get; set; }

        public string CompareType => "string";

        ///<inheritdoc />
        public override string GetInstanceKey()
        {
            // Produces "ct_string", the same key the Implementation attribute names.
            return $"ct_{this.CompareType}";
        }
    }

    public class StringCompareWatcher : IValueWatcher<bool?>
    {
        public event Action ValueChanged;
        private readonly ILogicFactory logicFactory;
        private StringCompareCondition scc;
        private IValueWatcher<string> left;
        private IValueWatcher<string> right;
        private bool? value;

        public StringCompareWatcher(ILogicFactory logicFactory)
        {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
            this.logicFactory = logicFactory;
        }

        public bool? Value
        {
            get => value;
            private set
            {
                if (value == this.value) return;
                this.value = value;
                this.ValueChanged?.Invoke();
            }
        }

        public void Init(ValueTypeBase condition, IModule targetModule)
        {
            if (condition == null) throw new ArgumentNullException(nameof(condition));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));
            this.scc = (StringCompareCondition)condition;
            var lc = EnsureNotNull.ForArgumentMember(() => this.scc.Left, nameof(condition));
            var rc = EnsureNotNull.ForArgumentMember(() => this.scc.Right, nameof(condition));
            this.left = this.logicFactory.CreateValueWatcher<string>(lc, targetModule);
            this.left.ValueChanged += this.ChildChanged;
            this.right = this.logicFactory.CreateValueWatcher<string>(rc, targetModule);
            this.right.ValueChanged += this.ChildChanged;
            // Sets the initial result after both children are subscribed; until Init runs, Value
            // stays null.
            this.Value = this.CalcValue();
        }

        private bool? CalcValue()
        {
            var l = EnsureNotNull.For(() => this.left).Value;
            var r = EnsureNotNull.For(() => this.right).Value;
            var op = EnsureNotNull.For(() => this.scc).Op;
            // A null operand becomes empty, so null and "" compare equal under Eq.
            var ls = l ?? string.Empty;
            var rs = r ?? string.Empty;
            // Parameterless Normalize uses form C, so a precomposed letter and its
            // letter-plus-combining-mark spelling compare equal.
            ls = ls.Normalize();
            rs = rs.Normalize();
            switch (op)
            {
                case StringCompareCondition.OperationEnum.Eq:
                    // The six ordering operators compare ordinally ignoring case, by code unit
                    // after upper-casing. So "abc" Eq "ABC" is true, and "apple" Lt "Banana" is
                    // true because 'A' is below 'B'.
                    return string.Compare(ls, rs, StringComparison.OrdinalIgnoreCase) == 0;
                case StringCompareCondition.OperationEnum.Ne:
                    return string.Compare(ls, rs, StringComparison.OrdinalIgnoreCase) != 0;
                case StringCompareCondition.OperationEnum.Gt:
                    return string.Compare(ls, rs, StringComparison.OrdinalIgnoreCase) > 0;
                case StringCompareCondition.OperationEnum.Ge:
                    return string.Compare(ls, rs, StringComparison.OrdinalIgnoreCase) >= 0;
                case StringCompareCondition.OperationEnum.Lt:
                    return string.Compare(ls, rs, StringComparison.OrdinalIgnoreCase) < 0;
                case StringCompareCondition.OperationEnum.Le:
                    return string.Compare(ls, rs, StringComparison.OrdinalIgnoreCase) <= 0;
                case StringCompareCondition.OperationEnum.Contains:
                    // Contains, StartsWith and EndsWith are ordinal and case-sensitive, unlike the
                    // operators above. Any empty side gives false, so "abc" Contains "" is false
                    // here.
                    if (string.IsNullOrEmpty(ls) || string.IsNullOrEmpty(rs)) return false;
                    return ls.Contains(rs);
                case StringCompareCondition.OperationEnum.StartsWith:
                    if (string.IsNullOrEmpty(ls) || string.IsNullOrEmpty(rs)) return false;
                    return ls.StartsWith(rs, StringComparison.Ordinal);
                case StringCompareCondition.OperationEnum.EndsWith:
                    if (string.IsNullOrEmpty(ls) || string.IsNullOrEmpty(rs)) return false;
                    return ls.EndsWith(rs, StringComparison.Ordinal);
                case StringCompareCondition.OperationEnum.Match:
                    if (string.IsNullOrEmpty(ls) || string.IsNullOrEmpty(rs)) return false;
                    // The right operand is a regular expression pattern tested against the left.
                    // An invalid pattern makes Regex.IsMatch throw ArgumentException, and the
                    // match is unanchored, so the pattern "ab" matches the left value "xabx".
                    return System.Text.RegularExpressions.Regex.IsMatch(ls, rs);
                default:
                    // Reached only for values outside the enum, such as an integer cast to
                    // OperationEnum.
                    throw new ArgumentOutOfRangeException(op.ToString());
            }
        }

        private void ChildChanged()
        {
            this.Value = this.CalcValue();
        }
    }
}
