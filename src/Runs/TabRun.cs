/*
 * Represents a run of consecutive tab characters stored only as a count, so its length, plain
 * text, splitting and merging all derive from TabCount. Changes go through the TabCount setter,
 * which records an undo entry when an undo stack is attached and raises OnRunChanged.
 */
using Pro.Common.Components.Reversibility;
using Pro.Common.Utility;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UndoActionTypes = Pro.Text.Reversibility.UndoActionTypes;

namespace Pro.Text.Runs
{
    [DebuggerDisplay("Tabs ({TabCount})")]
    public class TabRun : RunBase
    {
        private const char TabCharacter = '\t';

        private int _tabCount;

        public override RunType RunType
        {
            get { return RunType.Tab; }
        }

        public override int Length
        {
            get { return TabCount; }
        }

        protected internal override string PlainText
        {
            get { return new string(TabCharacter, TabCount); }
        }

        public override bool IsEmpty
        {
            get { return _tabCount <= 0; }
        }

        public int TabCount
        {
            get { return _tabCount; }
            // There is no equality guard: every set, even to the same count, commits an undo entry
            // and raises OnRunChanged.
            set
            {
                UndoStack?.Commit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.Text), this, nameof(TabCount), _tabCount, value);
                _tabCount = value;

                OnRunChanged();
            }
        }


        public TabRun(int tabCount, RunSettings settings)
            : base(settings)
        {
            // Sets the field directly, so construction neither records undo nor raises a change.
            _tabCount = tabCount;
        }

        protected internal override void Clear()
        {
            TabCount = 0;
        }

        protected internal override bool CanMerge(RunBase otherRun)
        {
            return otherRun is TabRun;
        }

        protected internal override void MergeFrom(RunBase otherRun)
        {
            // The caller must check CanMerge first, since the cast throws for any other run type.
            // Merging 2 tabs into a run of 3 gives 5.
            TabCount += ((TabRun)otherRun).TabCount;
        }

        protected internal override bool CanSplit(int characterIndex)
        {
            // Only the upper bound is checked here.
            return characterIndex <= TabCount;
        }

        /// <summary>
        /// This run keeps the first characterIndex tabs, and the new run takes the rest.
        /// </summary>
        protected internal override RunBase Split(int characterIndex)
        {
            // With 5 tabs split at 2, the new run gets 3 and this one keeps 2. The new run gets
            // its own copy of the settings.
            var rest = new TabRun(TabCount - characterIndex, Settings.Clone());
            TabCount = characterIndex;

            return rest;
        }

        protected internal override void RemoveCharacter(int characterIndex)
        {
            // The position is ignored because all tabs are identical; only the count drops.
            TabCount--;
        }

        public override int GetHashCode()
        {
            // The hash is worked out on each call, so it follows later changes to the tab count.
            return HashCodeHelper.GenerateHashCode(base.GetHashCode(), _tabCount);
        }

        protected override bool OnEquals(RunBase other)
        {
            return _tabCount == ((TabRun)other)._tabCount;
        }

        public override RunBase Clone()
        {
            return new TabRun(TabCount, Settings.Clone());
        }
    }
}
