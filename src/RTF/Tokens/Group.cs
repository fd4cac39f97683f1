/*
 * Holds a group's child tokens; GroupType takes the first child that is not an ExtendedMarker, so
 * [ExtendedMarker, ListTable] gives ListTable and an empty list gives Unknown.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pro.Text.RTF.Tokens
{
    public class Group : IToken
    {
        public TokenType TokenType => TokenType.Group;

        public TokenType GroupType => Tokens.FirstOrDefault(t => t.TokenType != TokenType.ExtendedMarker)?.TokenType ?? TokenType.Unknown;

        public bool IsText => false;

        public List<IToken> Tokens { get; } = new List<IToken>();
    }
}
