/*
 * Turns the number after "listsimple" into a flag that is true only for 1; any other number, such
 * as 2, reads as false and writes back as "listsimple0".
 */
namespace Pro.Text.RTF.Tokens
{
    public class ListSimple : TokenBase
    {
        internal const string MatchPattern = "listsimple([0-9]+)";

        public override TokenType TokenType => TokenType.ListSimple;

        public bool IsSimple { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            IsSimple = int.Parse(value) == 1;
        }

        protected internal override string ToRawValue()
        {
            return string.Format("listsimple{0}", IsSimple ? 1 : 0);
        }
    }
}
