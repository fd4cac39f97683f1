/*
 * Represents a run of plain text held in one string, with splitting, merging and character removal
 * all done by editing Text. Each actual change to Text commits an undo entry when an undo stack is
 * attached and raises OnRunChanged.
 */
using Pro.Common.Components.Reversibility;
using Pro.Common.Mathematics;
using Pro.Common.Utility;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UndoActionTypes = Pro.Text.Reversibility.UndoActionTypes;

namespace Pro.Text.Runs
{
    [DebuggerDisplay("{Text}")]
    public class TextRun : RunBase
    {
        private string _text;

        public override RunType RunType
        {
            get { return RunType.Text; }
        }

        protected internal override string PlainText
        {
            get { return Text; }
        }

        public override bool IsEmpty
        {
            get { return string.IsNullOrEmpty(Text); }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                // The comparison is ordinal; assigning an equal string records nothing and raises
                // no change.
                if (_text != value)
                {
                    UndoStack?.Commit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.Text), this, nameof(Text), _text, value);

                    _text = value;

                    OnRunChanged();
                }
            }
        }


        public TextRun(string text, RunSettings settings)
            : base(settings)
        {
            // Unlike TabRun, this assigns through the property, so a non-null initial text goes
            // through the undo and change path, starting from a null field.
            Text = text;
        }

        protected internal override void Clear()
        {
            Text = string.Empty;
        }

        protected internal override bool CanMerge(RunBase otherRun)
        {
            return otherRun is TextRun;
        }

        protected internal override void MergeFrom(RunBase otherRun)
        {
            Text += ((TextRun)otherRun).Text;
        }

        protected internal override bool CanSplit(int characterIndex)
        {
            // Both ends are inclusive: for "hello", indices 0 through 5 are valid.
            return characterIndex.IsInRangeInclusive(0, Text.Length);
        }

        protected internal override RunBase Split(int characterIndex)
        {
            var text = Text;

            // This run is truncated first, as an undoable change, and then the tail is returned.
            // "hello" split at 2 leaves "he" here and puts "llo" in a new run with cloned
            // settings.
            Text = text.Substring(0, characterIndex);

            return new TextRun(text.Substring(characterIndex), Settings.Clone());
        }

        protected internal override void RemoveCharacter(int characterIndex)
        {
            // Throws ArgumentOutOfRangeException when characterIndex is not inside the text.
            Text = Text.Remove(characterIndex, 1);
        }

        public override int GetHashCode()
        {
            // The hash is worked out on each call, so it follows later changes to Text.
            return HashCodeHelper.GenerateHashCode(base.GetHashCode(), _text);
        }

        protected override bool OnEquals(RunBase other)
        {
            return _text == ((TextRun)other)._text;
        }

        public override RunBase Clone()
        {
            return new TextRun(Text, Settings.Clone());
        }
    }
}
