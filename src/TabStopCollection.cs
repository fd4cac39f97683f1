/*
 * A list of tab stops that gives every stop the collection's UndoStack. It listens to each stop's
 * PropertyChanged, so adding, removing or editing any stop raises TabStopsChanged.
 * AddStop(TabStop) and RemoveStop(TabStop) commit undo actions whose closures call those same
 * methods with the same stop instance. AddStop(double), Clear and Clone record nothing. The
 * lookups find the next or previous stop, and when none exists they fall back to a grid spaced 80
 * units apart.
 */
using Pro.Common.Collections;
using Pro.Common.Components;
using Pro.Common.Components.Reversibility;
using Pro.Common.Utility;
using Pro.Text.Reversibility;
using System;
using System.Collections;
using System.Linq;

namespace Pro.Text
{
    public class TabStopCollection : ImmutableObservableCollection<TabStop>, ICloneable<TabStopCollection>
    {
        private const double DefaultStopSpacing = 80.0;

        private UndoStack _undoStack;
        public UndoStack UndoStack {
            get => _undoStack;
            // The new stack is pushed to every current stop only when it differs from the old one.
            // Stops added later get it in OnAddStop.
            set {
                if (_undoStack != value) {
                    _undoStack = value;
                    Collection.ForEach(t => t.UndoStack = _undoStack);
                }
            }
        }

        public event Action<TabStopCollection> TabStopsChanged;

        public override int GetHashCode() {
            // The hash is worked out on each call, so it follows the stops that are added, removed
            // or moved.
            return HashCodeHelper.GenerateHashCode(new IEnumerable[] { Collection }, Array.Empty<object>());
        }

        /// <summary>
        /// Unlike the TabStop overload, this one commits no undo action.
        /// </summary>
        public void AddStop(double position, TabStopType type = TabStopType.Left) {
            OnAddStop(position, type);
            OnTabStopsChanged();
        }
        public void AddStop(TabStop stop) {
            // The undo and redo closures capture this instance, so edits made to the stop are kept
            // when it is re-added.
            UndoStack?.Commit(UndoActionTypes.TextAddTabStop.ToAction(), undoAction: () => RemoveStop(stop), redoAction: () => AddStop(stop), mergeIfTopActionMatches: true);
            OnAddStop(stop);
        }
        private void OnAddStop(double position, TabStopType type = TabStopType.Left) {
            OnAddStop(new TabStop(position, type));
        }
        /// <summary>
        /// The stop is subscribed and given the shared stack before it is added. That way any later
        /// edit already reaches TabStopsChanged and the undo stack.
        /// </summary>
        private void OnAddStop(TabStop stop) {
            stop.PropertyChanged += OnTabStopPropertyChanged;
            stop.UndoStack = _undoStack;
            Collection.Add(stop);

            OnTabStopsChanged();
        }

        public void RemoveStop(double position) {
            // Only a stop at exactly this position matches. When none does, FirstOrDefault returns
            // null and RemoveStop returns without doing anything.
            RemoveStop(this.FirstOrDefault(t => t.Position == position));
        }
        public void RemoveStop(TabStop stop) {
            if (stop == null) {
                return;
            }

            UndoStack?.Commit(UndoActionTypes.TextRemoveTabStop.ToAction(), undoAction: () => AddStop(stop), redoAction: () => RemoveStop(stop));
            OnRemoveStop(stop);
            OnTabStopsChanged();
        }
        /// <summary>
        /// Unsubscribing means a removed stop's later edits no longer raise TabStopsChanged. Its
        /// UndoStack is left as it was.
        /// </summary>
        private void OnRemoveStop(TabStop stop) {
            stop.PropertyChanged -= OnTabStopPropertyChanged;
            Collection.Remove(stop);
        }

        public void Clear() {
            // The ToArray snapshot is needed because OnRemoveStop changes Collection during the
            // loop. Clear commits no undo action.
            this.ToArray().ForEach(OnRemoveStop);
            OnTabStopsChanged();
        }

        public double FindNextStopPosition(double position, out TabStopType type, bool allowDefault = true) {
            // The comparison is strict, so a stop exactly at position is skipped. With stops at 50
            // and 120, a search from 50 gives 120, and a search from 130 finds no stop and falls
            // back to the grid, giving 160.
            var stop = this.OrderBy(s => s.Position).FirstOrDefault(s => s.Position > position);
            type = stop?.Type ?? TabStopType.Left;
            // When no stop is found, type is Left. With allowDefault false, the input position is
            // returned unchanged.
            return stop?.Position ?? (allowDefault ? GetDefaultPosition(position, true) : position);
        }
        public double FindPreviousStopPosition(double position, out TabStopType type, bool allowDefault = true) {
            var stop = this.OrderByDescending(s => s.Position).FirstOrDefault(s => s.Position < position);
            type = stop?.Type ?? TabStopType.Left;
            return stop?.Position ?? (allowDefault ? GetDefaultPosition(position, false) : position);
        }
        /// <summary>
        /// Snaps to multiples of 80. An exact multiple moves a whole step, so 160 gives 240 forward
        /// and 80 back, while 100 gives 160 forward. Negative positions snap the same way, so -100
        /// searching forward gives -80.
        /// </summary>
        private double GetDefaultPosition(double position, bool forward) {
            double computed = ((forward) ? Math.Ceiling(position / DefaultStopSpacing) : Math.Floor(position / DefaultStopSpacing)) * DefaultStopSpacing;
            if (computed == position) {
                if (forward) {
                    computed += DefaultStopSpacing;
                } else {
                    computed -= DefaultStopSpacing;
                }
            }
            return computed;
        }

        private void OnTabStopsChanged() {
            TabStopsChanged?.Invoke(this);
        }
        private void OnTabStopPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            OnTabStopsChanged();
        }

        /// <summary>
        /// The copy gets new TabStop instances through the overload that records no undo. The stack
        /// is assigned afterwards, and the UndoStack setter passes it to those stops.
        /// </summary>
        public TabStopCollection Clone() {
            TabStopCollection copy = new TabStopCollection();
            this.ForEach(s => copy.AddStop(s.Position, s.Type));
            copy.UndoStack = _undoStack;
            return copy;
        }
    }
}
