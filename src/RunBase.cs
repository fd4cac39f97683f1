using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Pro.Common.Components;
using Pro.Common.Components.Reversibility;
using Pro.Common.Utility;

namespace Pro.Text
{
    /// <summary>
    /// Provides a uniform wrapper class that contains any kind of RunType
    /// </summary>
    [DebuggerDisplay("{RunType}")]
    public abstract class RunBase : IEquatable<RunBase>, ICloneable<RunBase>
    {
        #region Public interface

        /// <summary>
        /// Gets a value that represents the exact type of this run.
        /// </summary>
        public abstract RunType RunType { get; }

        /// <summary>
        /// Gets an undo stack where the action is chained to.
        /// </summary>
        public UndoStack UndoStack
        {
            get => _undoStack;
            set
            {
                _undoStack = value;
                // The settings share the run's undo stack, so changes to the settings are recorded
                // on the same stack.
                if (Settings != null)
                {
                    Settings.UndoStack = value;
                }
            }
        }

        /// <summary>
        /// Gets the length of the plain text that is contained in this run.
        /// </summary>
        public virtual int Length => PlainText.Length;

        /// <summary>
        /// Gets the formatting options of this run
        /// </summary>
        public RunSettings Settings
        {
            get => _settings;
            // The setter moves the change handler from the old settings object to the new one.
            // Otherwise a replaced settings object would keep raising RunChanged for this run.
            private set
            {
                //detach old event if possible
                if (_settings != null)
                    _settings.PropertyChanged -= SettingsChanged;

                _settings = value;

                if (_settings != null)
                {
                    _settings.PropertyChanged += SettingsChanged;
                    // Newly assigned settings take on the run's current undo stack. In the
                    // constructor this stack is still unset.
                    _settings.UndoStack = this.UndoStack;
                }
                //bubble event
                OnRunChanged();
            }
        }

        /// <summary>
        /// Gets the result of the concatenation of all contained plain text elements.
        /// </summary>
        protected internal abstract string PlainText { get; }

        /// <summary>
        /// Gets a value indicating whether this run is empty
        /// </summary>
        public abstract bool IsEmpty { get; }

        /// <summary>
        /// Clears all text from this run.
        /// </summary>
        protected internal abstract void Clear();

        /// <summary>
        /// Determines whether this run can merge from another run.
        /// </summary>
        protected internal abstract bool CanMerge(RunBase otherRun);

        /// <summary>
        /// Merges this run with another run.
        /// </summary>
        protected internal abstract void MergeFrom(RunBase otherRun);

        /// <summary>
        /// Determines whether this run can be split at the specified index.
        /// </summary>
        protected internal abstract bool CanSplit(int characterIndex);

        /// <summary>
        /// Splits this run at the specified index and returns the new run with everything after the specified index of this run.
        /// </summary>
        protected internal abstract RunBase Split(int characterIndex);

        /// <summary>
        /// Removes the character at the specified character idnex.
        /// </summary>
        protected internal abstract void RemoveCharacter(int characterIndex);

        /// <summary>
        /// Determines whether or not this run is equal to another run.
        /// </summary>
        protected abstract bool OnEquals(RunBase other);

        /// <summary>
        /// Creates a copy of this run with the same type.
        /// </summary>
        public abstract RunBase Clone();

        /// <summary>
        /// Raised if the content or settings of this run have changed.
        /// </summary>
        public event Action<RunBase> RunChanged;

        /// <summary>
        /// Assigns the specified run settings to this run.
        /// </summary>
        public void AssignSettings(RunSettings settings)
        {
            // A run never holds the caller's settings instance, so later changes to the source do
            // not reach it.
            Settings = settings.Clone();
        }

        /// <summary>
        /// Assigns all attributes to this run that are not set to their specified default and that are recognized as a "style" attribute.
        /// </summary>
        public void AssignTemplateSettings(RunSettings defaultSettings, RunSettings templateSettings)
        {
            // checks whether or not fill color assignment is allowed
            bool PreserveFillColor(TextDocumentAttribute attribute)
            {
                // When the run keeps its fill colour, the template fill is never applied, even if
                // the current fill equals the default.
                return attribute.Type == TextAttributeType.Fill && Settings.PreserveFillColor;
            }

            // checks if the fonts are equal
            bool CompareFonts(FontInfo lhs, FontInfo rhs)
            {
                // for unit testing we assume that we have only system installed fonts
                return UnitTestDetector.IsInUnitTest ?
                    lhs.SystemFamilyName == rhs.SystemFamilyName :
                    SharedTypefaceLibrary.Library.FindFont(lhs).Info.SystemFamilyName == SharedTypefaceLibrary.Library.FindFont(rhs).Info.SystemFamilyName;
            }

            // we are interested exclusively in style attributes
            foreach (var pi in typeof(RunSettings).GetProperties().Where(x => Attribute.IsDefined(x, typeof(TextDocumentAttribute), false)))
            {
                var attr = pi.GetCustomAttribute(typeof(TextDocumentAttribute)) as TextDocumentAttribute;
                if (attr.Type != TextAttributeType.Ignore)
                {
                    var currentValue = pi.GetValue(Settings);
                    var defaultValue = pi.GetValue(defaultSettings);
                    var templateValue = pi.GetValue(templateSettings);
                    // if it is a character size, we see how much bigger/smaller the template font size is in relation to the default and apply that changing factor to the current font size
                    if (attr.Type == TextAttributeType.CharacterSize)
                    {
                        // The size is scaled by template divided by default. For example, current
                        // 18, default 12 and template 16 give 24. The result is rounded up, so 13
                        // with 12 to 16 gives 17.33 and becomes 18. A default size of 0 gives an
                        // infinite or undefined result.
                        var newValue = (int)currentValue / (double)(int)defaultValue * (int)templateValue;
                        pi.SetValue(Settings, (int)Math.Ceiling(newValue));
                    }
                    // if we have a font, we apply changes preserving a possible italic/bold decorations
                    else if (attr.Type == TextAttributeType.Font)
                    {
                        var current = (FontInfo)currentValue;
                        var original = (FontInfo)defaultValue;
                        var template = (FontInfo)templateValue;

                        // if the families are not equal, we do not apply anything
                        if (!CompareFonts(current, original))
                            continue;

                        // the original and current do not have bold decoration, so we need to apply it from the selected font
                        if (current.IsBold != original.IsBold)
                        {
                            if (current.IsBold != template.IsBold)
                                template = FontHelper.ToggleBold(template);
                        }
                        // the original and current do not have italic decoration, so we need to apply it from the selected font
                        if (current.IsItalic != original.IsItalic)
                        {
                            if (current.IsItalic != template.IsItalic)
                                template = FontHelper.ToggleItalic(template);
                        }
                        // apply new font
                        pi.SetValue(Settings, template);
                    }
                    // for a stroke color we check if visible and if it differs from default
                    else if (attr.Type == TextAttributeType.StrokeColor)
                    {
                        // A stroke colour is taken only when the template's stroke is visible and
                        // the run still has the default stroke colour.
                        if (templateSettings.IsStrokeVisible && Equals(currentValue, defaultValue))
                            pi.SetValue(Settings, templateValue);
                    }
                    // if the current value is equal to the default value, take the template value
                    else if (Equals(currentValue, defaultValue) && !PreserveFillColor(attr))
                        pi.SetValue(Settings, templateValue);
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="RunChanged"/> event.
        /// </summary>
        protected void OnRunChanged()
        {
            RunChanged?.Invoke(this);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="settings">The settings that define the design of this run</param>
        public RunBase(RunSettings settings)
        {
            Settings = settings;
        }

        /// <summary>
        /// Returns a hash code that corresponds to this exact text run instance.
        /// </summary>
        public override int GetHashCode()
        {
            //the content is not provided within the hash code for performance reasons
            return HashCodeHelper.GenerateHashCode(_settings, RunType, IsEmpty);
        }

        /// <summary>
        /// Checks instances for being equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is RunBase other && Equals(other);
        }

        /// <summary>
        /// Checks instances for being equal.
        /// </summary>
        public bool Equals(RunBase other)
        {
            // Settings are compared by value through ==, and the run type must match before the
            // type-specific comparison runs.
            return RunType == other.RunType && _settings == other._settings && OnEquals(other);
        }

        /// <inheritdoc/>
        public static bool operator ==(RunBase lhs, RunBase rhs)
        {
            return lhs.NullableEquals(rhs);
        }

        /// <inheritdoc/>
        public static bool operator !=(RunBase lhs, RunBase rhs)
        {
            return !lhs.NullableEquals(rhs);
        }
        #endregion

        #region Implementation

        /// <summary>
        /// Underlying setting fur UndoStack property.
        /// </summary>
        private UndoStack _undoStack;

        /// <summary>
        /// Underlying setting for the Setting property.
        /// </summary>
        private RunSettings _settings;

        /// <summary>
        /// Called when the settings have changed
        /// </summary>
        private void SettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            OnRunChanged();
        }
        #endregion
    }
}
