using Pro.Common.Components;
using Pro.Common.Components.Reversibility;
using Pro.Common.Collections;
using Pro.Common.Utility;
using Pro.Text.Reversibility;
using System.Text.RegularExpressions;
using System.Linq;
using System;
using System.Collections.ObjectModel;

namespace Pro.Text
{
	/// <summary>
	/// Represents the settings of a list for an individual list level.
	/// </summary>
	public class LevelSettings : NotifyPropertyChangedBase, IEquatable<LevelSettings>, ICloneable<LevelSettings>
	{
		#region Constants

		/// <summary>
		/// These templates build the bullet regexes from the BulletType descriptions, which are
		/// inserted as regex text exactly as they stand.
		/// </summary>
		private const string BulletNonMatchingGroupFormat   = "(?:{0})";
		private const string BulletMatchingGroupFormat      = "({0})";
		private const string BulletPrefixFormat             = "^(.*){0}";
		private const string BulletSuffixFormat             = "{0}(.*)$";
		private const string BulletContentFormat            = "^.*{0}.*$";

		#endregion

		#region Fields

		/// <summary>
		/// Reads doubled "{{" pairs or any other character, and stops at the first single "{",
		/// which opens the placeholder. For example, "({0})" gives the prefix "(".
		/// </summary>
		private static readonly Regex                       NumberingPrefixRegex    = new Regex(@"^((?(?=\{)\{{2}|.)*)", RegexOptions.Compiled);
		/// <summary>
		/// This mirrors the prefix regex from the end of the string: doubled "}}" pairs or other
		/// characters back to the placeholder's closing brace.
		/// </summary>
		private static readonly Regex                       NumberingSuffixRegex    = new Regex(@"((?(?=\})\}{2}|.)*)$", RegexOptions.Compiled);
		private static readonly Regex                       BulletPrefixRegex;
		private static readonly Regex                       BulletSuffixRegex;
		private static readonly Regex                       BulletContentRegex;
		
		private static readonly ReadOnlyDictionary<string, BulletType>  BulletLookupMap;

		#endregion

		#region Properties

		/// <summary>Gets or sets the UndoStack to log undo actions to.</summary>
		public UndoStack UndoStack								{ get; set; }

		/// <summary>
		/// A new level defaults to bullet mode with Tab follow and a start number of 1.
		/// </summary>
		private FollowType                                  _follow = FollowType.Tab;
		/// <summary>Gets or sets the <see cref="FollowType"/> of this <see cref="LevelSettings"/>.</summary>
		public FollowType Follow
		{
			get { return _follow; }
			set
			{
				SetValue(nameof(Follow), ref _follow, value,
					(o, n) =>
					{
						UndoStack?.Commit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.ListFollow), this, nameof(Follow), o, n);
					}
				);
			}
		}

		private NumberingScheme                             _numberingScheme;
		/// <summary>Gets or sets the <see cref="Pro.Text.NumberingScheme"/> of this <see cref="LevelSettings"/>.</summary>
		public NumberingScheme NumberingScheme
		{
			get { return _numberingScheme; }
			set
			{
				SetValue(nameof(NumberingScheme), ref _numberingScheme, value,
					(o, n) =>
					{
						// BeginCommit and EndCommit group the mode switch, the regenerated format
						// and this value into one undo entry.
						UndoStack?.BeginCommit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.ListNumberingScheme));
						// Picking a numbering scheme puts the level into numbered mode.
						IsBullet = false;
						UpdateNumberingFormat();
						UndoStack?.Commit(this, nameof(NumberingScheme), o, n);
						UndoStack?.EndCommit();
					}
				);
			}
		}

		private BulletType                                  _bulletType;
		/// <summary>Gets or sets the <see cref="Pro.Text.BulletType"/> of this <see cref="LevelSettings"/>.</summary>
		public BulletType BulletType
		{
			get { return _bulletType; }
			set
			{
				SetValue(nameof(BulletType), ref _bulletType, value,
					(o, n) =>
					{
						UndoStack?.BeginCommit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.ListBullet));
						// Picking a bullet puts the level into bullet mode.
						IsBullet = true;
						UpdateNumberingFormat();
						UndoStack?.Commit(this, nameof(BulletType), o, n);
						UndoStack?.EndCommit();
					}
				);
			}
		}

		private bool                                        _isBullet = true;
		/// <summary>Gets or sets the value representing whether or not this <see cref="LevelSettings"/> is a <see cref="BulletType"/> or <see cref="NumberingScheme"/>.</summary>
		public bool IsBullet
		{
			get { return _isBullet; }
			set
			{
				SetValue(nameof(IsBullet), ref _isBullet, value,
					(o, n) =>
					{
						UndoStack?.BeginCommit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.ListBullet));
						UpdateNumberingFormat();
						UndoStack?.Commit(this, nameof(IsBullet), o, n);
						UndoStack?.EndCommit();
					}
				);
			}
		}

		private string                                      _prefix = string.Empty;
		/// <summary>Gets or sets the prefix for numbering this <see cref="LevelSettings"/>.</summary>
		public string Prefix
		{
			get { return _prefix; }
			set
			{
				SetValue(nameof(Prefix), ref _prefix, value,
					(o, n) =>
					{
						UndoStack?.BeginCommit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.ListPrefix));
						UpdateNumberingFormat();
						UndoStack?.Commit(this, nameof(Prefix), o, n);
						UndoStack?.EndCommit();
					}
				);
			}
		}

		private string                                      _suffix = string.Empty;
		/// <summary>Gets or sets the suffix for numbering this <see cref="LevelSettings"/>.</summary>
		public string Suffix
		{
			get { return _suffix; }
			set
			{
				SetValue(nameof(Suffix), ref _suffix, value,
					(o, n) =>
					{
						UndoStack?.BeginCommit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.ListSuffix));
						UpdateNumberingFormat();
						UndoStack?.Commit(this, nameof(Suffix), o, n);
						UndoStack?.EndCommit();
					}
				);
			}
		}

		private string                                      _numberingFormat = string.Empty;
		/// <summary>Gets or sets the numbering format used for numbering this <see cref="LevelSettings"/>.</summary>
		public string NumberingFormat
		{
			get { return _numberingFormat; }
			set
			{
				SetValue(nameof(NumberingFormat), ref _numberingFormat, value,
					(o, n) =>
					{
						// This is true only when a stack exists and is not already recording. A
						// change made inside another setter's commit joins that commit instead of
						// opening its own. With no stack it is false.
						bool opensCommit = UndoStack?.IsRecording == false;
						if (opensCommit)
						{
							UndoStack.BeginCommit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.ListNumberingFormat));
						}
						// update our display as well
						UpdatePrefixAndSuffix();
						UpdateBullet();
						if (opensCommit)
						{
							UndoStack.Commit(this, nameof(NumberingFormat), o, n);
							UndoStack.EndCommit();
						}
					}
				);
			}
		}

		private int                                         _startNumber = 1;
		/// <summary>Gets or sets the first number to use for numbering this <see cref="LevelSettings"/>.</summary>
		public int StartNumber
		{
			get { return _startNumber; }
			set
			{
				SetValue(nameof(StartNumber), ref _startNumber, value,
					(o, n) =>
					{
						UndoStack?.Commit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.ListStartNumber), this, nameof(StartNumber), o, n);
					}
				);
			}
		}

		private int                                         _levelIndex;
		internal int LevelIndex
		{
			get { return _levelIndex; }
			set
			{
				_levelIndex = value;
				// The placeholder index in the format depends on the level, so the format is
				// rebuilt. This change is neither undo-logged nor raised as a property change.
				UpdateNumberingFormat();
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a <see cref="LevelSettings"/> object.
		/// </summary>
		public LevelSettings()
		{
			UpdateNumberingFormat();
		}

		static LevelSettings()
		{
			// Descriptions must be unique, or ToDictionary throws and the type fails to
			// initialise.
			var bulletMap = Enum.GetValues(typeof(BulletType)).Cast<BulletType>().ToArray().ToDictionary(b => b.GetEnumDescription(), b => b);

			var allBulletsArray = bulletMap.Keys.ToArray();
			var allBulletsString = string.Join("|", allBulletsArray);
			var allBulletsNonMatchingGroupString = string.Format(BulletNonMatchingGroupFormat, allBulletsString);
			var allBulletsMatchingGroupString = string.Format(BulletMatchingGroupFormat, allBulletsString);

			BulletPrefixRegex = new Regex(string.Format(BulletPrefixFormat, allBulletsNonMatchingGroupString), RegexOptions.Compiled);
			BulletSuffixRegex = new Regex(string.Format(BulletSuffixFormat, allBulletsNonMatchingGroupString), RegexOptions.Compiled);

			// The greedy leading ".*" makes the group capture the last bullet symbol in the
			// format.
			BulletContentRegex = new Regex(string.Format(BulletContentFormat, allBulletsMatchingGroupString), RegexOptions.Compiled);

			BulletLookupMap = new ReadOnlyDictionary<string, BulletType>(bulletMap);
		}
		
		/// <summary>
		/// Creates a deep-clone of this <see cref="LevelSettings"/> object.
		/// </summary>
		/// <returns>A deep-clone of this <see cref="LevelSettings"/> object.</returns>
		public LevelSettings Clone() => new LevelSettings
		{
			_follow             = _follow,
			_bulletType         = _bulletType,
			_isBullet           = _isBullet,
			_numberingScheme    = _numberingScheme,
			_prefix             = _prefix,
			_suffix             = _suffix,
			_numberingFormat    = _numberingFormat,
			_startNumber        = _startNumber,
		};

		#endregion

		#region Methods

        public string GetFlatText(int number)
        {
			// Only one argument is passed, so the format is built with placeholder 0 whatever
			// LevelIndex is.
			return string.Format(GetNumberingFormat(0), NumberingProvider.GetNumberString(StartNumber + number, NumberingScheme));
        }

		/// <summary>
		/// Braces in user text are doubled so that string.Format prints them literally instead of
		/// reading them as placeholders.
		/// </summary>
		private string EscapeBraces(string value) => value.Replace("{", "{{").Replace("}", "}}");

		private string UnescapeBraces(string value) => value.Replace("{{", "{").Replace("}}", "}");

		/// <summary>
		/// One flag shared by the three update methods stops their property setters from
		/// re-entering each other without end.
		/// </summary>
		private bool _updateInProgress = false;
		private void UpdateNumberingFormat()
		{
			if (_updateInProgress) return;

			_updateInProgress = true;
			NumberingFormat = GetNumberingFormat(LevelIndex);
			_updateInProgress = false;
		}

		private string GetNumberingFormat(int index)
		{
			if (!IsBullet)
				return $"{EscapeBraces(Prefix)}{{{index}}}{EscapeBraces(Suffix)}";

			return $"{EscapeBraces(Prefix)}{BulletType.GetEnumDescription()}{EscapeBraces(Suffix)}";
		}

		private void UpdatePrefixAndSuffix()
		{
			if (_updateInProgress) return;

			_updateInProgress = true;

			if (IsBullet)
			{
				// The greedy group takes everything before the last bullet symbol as the prefix.
				Prefix = UnescapeBraces(BulletPrefixRegex.Match(NumberingFormat).Groups[1].Value);
				Suffix = UnescapeBraces(BulletSuffixRegex.Match(NumberingFormat).Groups[1].Value);
			}
			else
			{
				Prefix = UnescapeBraces(NumberingPrefixRegex.Match(NumberingFormat).Groups[1].Value);
				Suffix = UnescapeBraces(NumberingSuffixRegex.Match(NumberingFormat).Groups[1].Value);
			}
			_updateInProgress = false;
		}
		
		private void UpdateBullet()
		{
			if (_updateInProgress) return;

			_updateInProgress = true;

			var match = BulletContentRegex.Match(NumberingFormat);
			if (match.Success)
			{
				// Every alternative in the regex is a key of this map, so the lookup cannot miss.
				BulletType = BulletLookupMap[match.Groups[1].Value];
			}
			else if (IsBullet)
			{
				// A bullet level falls back to Dash when the format contains no known bullet
				// symbol; a numbered level keeps its bullet type.
				BulletType = BulletType.Dash;
			}
			_updateInProgress = false;
		}

		/// <summary>
		/// LevelIndex and UndoStack are left out of both the hash and equality, so the same
		/// settings at different levels compare equal.
		/// </summary>
		public override int GetHashCode() => HashCodeHelper.GenerateHashCode(_follow, _numberingScheme, _bulletType, _isBullet, _prefix, _suffix, _numberingFormat, _startNumber);

		public override bool Equals(object obj) => obj is LevelSettings other && Equals(other);

		public bool Equals(LevelSettings other)
		{
			return _follow          == other._follow            &&
					_numberingScheme == other._numberingScheme   &&
					_bulletType      == other._bulletType        &&
					_isBullet        == other._isBullet          &&
					_prefix          == other._prefix            &&
					_suffix          == other._suffix            &&
					_numberingFormat == other._numberingFormat   &&
					_startNumber     == other._startNumber       ;
		}

		/// <summary>
		/// Compares two <see cref="LevelSettings"/> for value equality.
		/// <para>This method utilizes the <see cref="NullableEquals"/> and <see cref="Equals(LevelSettings)"/> methods for value comparison.</para>
		/// </summary>
		/// <param name="lhs">The left operand of the binary expression. May be null.</param>
		/// <param name="rhs">The right operand of the binary expression. May be null.</param>
		/// <returns>True if both <see cref="LevelSettings"/> are of the same value, or are the same instance (such as when both parameters are null), otherwise false.</returns>
		public static bool operator ==(LevelSettings lhs, LevelSettings rhs) => lhs.NullableEquals(rhs);

		/// <summary>
		/// Compares two <see cref="LevelSettings"/> for value inequality.
		/// <para>This method utilizes the <see cref="NullableEquals"/> and <see cref="Equals(LevelSettings)"/> methods for value comparison.</para>
		/// </summary>
		/// <param name="lhs">The left operand of the binary expression. May be null.</param>
		/// <param name="rhs">The right operand of the binary expression. May be null.</param>
		/// <returns>True if both <see cref="LevelSettings"/> are of a different value, otherwise false. Note that if both parameters are null, they are instance equivalent and thus will return false.</returns>
		public static bool operator !=(LevelSettings lhs, LevelSettings rhs) => !lhs.NullableEquals(rhs);

		#endregion
	}
}
