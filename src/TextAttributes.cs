/*
 * Groups a document's paragraph and run settings and relays every change to them, tab stop edits
 * included, as a single SettingsChanged event. The property setters move handlers from the old
 * settings object to the new one, tab stop handlers follow the TabStops collection, and every
 * route ends in OnDocumentSettingsChanged, which the Begin/End suppression pair can silence.
 * TextDocumentAttribute is a separate marker that tags a property with a TextAttributeType.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Pro.Common.Collections;
using Pro.Common.Components.Reversibility;

namespace Pro.Text
{
    [AttributeUsage(AttributeTargets.Property)]
    public class TextDocumentAttribute : Attribute
    {
        public TextAttributeType Type { get; }
        /// <summary>
        /// Without an argument the tagged type is TextAttributeType.None.
        /// </summary>
        public TextDocumentAttribute(TextAttributeType attributeType = TextAttributeType.None) => Type = attributeType;
    }

    public class TextDocumentAttributes
    {
        #region Fields

        private ParagraphSettings _paragraphSettings;
        private RunSettings _runSettings;
        private bool _suppressOnSettingsChanged;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Both settings objects share the given UndoStack; the change events raised by these
        /// assignments reach no one, since no subscriber can exist yet.
        /// </summary>
        public TextDocumentAttributes(UndoStack undoStack)
        {
            ParagraphSettings = new ParagraphSettings() { UndoStack = undoStack };
            RunSettings = new RunSettings() { UndoStack = undoStack };
        }
        private TextDocumentAttributes(TextDocumentAttributes source)
        {
            // Copies are made through each settings type's Clone, so the new instance subscribes
            // to its own copies rather than to the source's objects.
            ParagraphSettings = source.ParagraphSettings.Clone();
            RunSettings = source.RunSettings.Clone();
        }

        #endregion Constructors

        #region Properties

        public ParagraphSettings ParagraphSettings
        {
            get => _paragraphSettings;
            set
            {
                // Handlers are detached first and reattached afterwards, so reassigning the same
                // instance keeps one subscription and raises nothing, while assigning a different
                // object, or null, raises SettingsChanged once.
                var changed = !ReferenceEquals(_paragraphSettings, value);

                if (_paragraphSettings != null)
                {
                    _paragraphSettings.PropertyChanged -= OnSettingsChanged;
                    // The collection handler and the handlers on its tab stops move with the
                    // settings object.
                    _paragraphSettings.TabStops.CollectionChanged -= TabStops_CollectionChanged;
                    _paragraphSettings.TabStops.ForEach(t => t.PropertyChanged -= TabStops_PropertyChanged);
                }

                if (changed)
                {
                    _paragraphSettings = value;
                }

                if (_paragraphSettings != null)
                {
                    _paragraphSettings.PropertyChanged += OnSettingsChanged;
                    _paragraphSettings.TabStops.CollectionChanged += TabStops_CollectionChanged;
                    _paragraphSettings.TabStops.ForEach(t => t.PropertyChanged += TabStops_PropertyChanged);
                }

                if (changed)
                {
                    OnSettingsChanged(_paragraphSettings, null);
                }
            }
        }

        public RunSettings RunSettings
        {
            get => _runSettings;
            set
            {
                var changed = !ReferenceEquals(_runSettings, value);

                if (_runSettings != null)
                {
                    _runSettings.PropertyChanged -= OnSettingsChanged;
                }

                if (changed)
                {
                    _runSettings = value;
                }

                if (_runSettings != null)
                {
                    _runSettings.PropertyChanged += OnSettingsChanged;
                }

                if (changed)
                {
                    OnSettingsChanged(_runSettings, null);
                }
            }
        }

        #endregion Properties

        #region Events

        public event Action SettingsChanged;

        #endregion Events

        #region Methods

        public TextDocumentAttributes Clone() => new TextDocumentAttributes(this);

        /// <summary>
        /// A plain flag, not a counter: after nested Begin calls the first End re-enables, and
        /// changes made while suppressed are dropped rather than queued.
        /// </summary>
        public void BeginSuppressOnSettingsChanged() => _suppressOnSettingsChanged = true;
        public void EndSuppressOnSettingsChanged() => _suppressOnSettingsChanged = false;

        #region Object Overrides

        public override bool Equals(object obj) => (obj is TextDocumentAttributes attributes) && (attributes.ParagraphSettings.Equals(ParagraphSettings) &&
                                                                                                  attributes.RunSettings.Equals(RunSettings));
        /// <summary>
        /// Sums the two hashes, matching Equals, which compares both settings objects.
        /// </summary>
        public override int GetHashCode() => ParagraphSettings.GetHashCode() + RunSettings.GetHashCode();

        #endregion Object Overrides

        /// <summary>
        /// Replaces the UndoStack on the current settings objects only; settings assigned later
        /// keep whatever stack they carry.
        /// </summary>
        public void SetUndoStack(UndoStack undoStack)
        {
            ParagraphSettings.UndoStack = undoStack;
            RunSettings.UndoStack = undoStack;
        }


        #region Event Handlers

        private void OnSettingsChanged(object sender, PropertyChangedEventArgs e) => OnDocumentSettingsChanged();
        private void TabStops_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Tab stops present when the settings were assigned got their handler then; this tracks
            // the stops added or removed later.
            e.OldItems?.OfType<TabStop>().ForEach(t => t.PropertyChanged -= TabStops_PropertyChanged);
            e.NewItems?.OfType<TabStop>().ForEach(t => t.PropertyChanged += TabStops_PropertyChanged);

            OnDocumentSettingsChanged();
        }
        private void TabStops_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Position and Type changes on a tab stop count as document setting changes;
            // other tab stop properties are ignored.
            switch (e.PropertyName)
            {
                case nameof(TabStop.Position):
                case nameof(TabStop.Type):
                    OnDocumentSettingsChanged();
                    break;
            }
        }

        #endregion Event Handlers

        private void OnDocumentSettingsChanged()
        {
            if (_suppressOnSettingsChanged)
            {
                return;
            }

            SettingsChanged?.Invoke();
        }

        #endregion Methods
    }
}
