/*
 * Maps the number after "levelfollow" to Tab, Space or Nothing and back, using two switches that
 * must agree on the numbers 0, 1 and 2.
 */
using System;

namespace Pro.Text.RTF.Tokens
{
    public class LevelFollow : TokenBase
    {
        internal const string MatchPattern = "levelfollow([0-9]+)";

        public override TokenType TokenType => TokenType.LevelFollow;

        public FollowType Follow { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            // Only 0, 1 and 2 are handled; any other number, such as "levelfollow5", leaves Follow
            // at whatever value it already held, with no exception.
            switch (int.Parse(value))
            {
                case 0:
                    Follow = FollowType.Tab;
                    break;
                case 1:
                    Follow = FollowType.Space;
                    break;
                case 2:
                    Follow = FollowType.Nothing;
                    break;
            }
        }

        protected internal override string ToRawValue()
        {
            return string.Format("levelfollow{0}", GetFollowValue(Follow));
        }

        /// <summary>
        /// Any FollowType value other than these three throws NotSupportedException instead of
        /// producing a number.
        /// </summary>
        private int GetFollowValue(FollowType follow)
        {
            switch (follow)
            {
                case FollowType.Tab:
                    return 0;
                case FollowType.Space:
                    return 1;
                case FollowType.Nothing:
                    return 2;
            }

            throw new NotSupportedException();
        }
    }
}
