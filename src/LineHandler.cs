using Pro.Common.Mathematics;
using System;
using System.Windows.Media;

namespace Pro.Text
{
	/// <summary>
	/// Merges runs of characters that share a line style into single drawn segments. State carries
	/// over between HandleCharacter calls, so one instance serves one text line at a time.
	/// HandleLineEnd must be called to draw the last open segment.
	/// </summary>
	internal class LineHandler
	{
		#region Enumerations

		public enum LineType
		{
			/// <summary>Denotes a <see cref="LineHandler"/> used to handle strikethroughs.</summary>
			Strikethrough,
			/// <summary>Denotes a <see cref="LineHandler"/> used to handle underlines.</summary>
			Underline
		}

		#endregion

		#region Fields

		private readonly LineType           _lineType;      // The type of line being handled
		private readonly DrawLineDelegate   _drawLine;      // The method used to render a line
		private readonly bool               _checkFillColor;// Determines whether or not the fill color for underlines should be observed

		private Brush                       _lineBrush;     // The brush used to create the pen to draw a line
		private Character                   _firstCharacter;// The first character of a continuous line
		/// <summary>
		/// Moves on every continued character, including whitespace.
		/// </summary>
		private Character                   _lastSoftCharacter; // The furthest character to inclusively signify the range of a line
		/// <summary>
		/// Moves only on non-whitespace characters, so it marks where the run ends if trailing
		/// spaces are ignored.
		/// </summary>
		private Character                   _lastHardCharacter; // The furthest continuous character to inclusively signify the range of a line when ignoring tailing whitespace

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a <see cref="LineHandler"/> object.
		/// </summary>
		/// <param name="lineType">The <see cref="LineType"/> of line that should be handled.</param>
		/// <param name="drawLine">The method used to render a line.</param>
		/// <param name="checkFillColor">Determines whether or not the fill color for underlines should be observed.</param>
		public LineHandler(LineType lineType, DrawLineDelegate drawLine, bool checkFillColor)
		{
			_lineType           = lineType;
			_drawLine           = drawLine;
			_checkFillColor     = checkFillColor;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Checks the line on the given <see cref="Character"/> object, potentially rendering a line.
		/// </summary>
		/// <param name="line">The <see cref="Line"/> object in which the specified <see cref="Character"/> object is in.</param>
		/// <param name="character">The <see cref="Character"/> object to check for a line.</param>
		/// <param name="fillBrush">The <see cref="Brush"/> used to create the pen in which to draw the line should the specified <see cref="CharacterInfo"/> not have a direct brush to use.</param>
		/// <param name="currentScalar">The current size transformation scalar being applied to lines.</param>
		public void HandleCharacter(Line line, Character character, Brush fillBrush, Vector2<double> currentScalar)
		{
			// if a line has already been started
			if (_firstCharacter is object)
			{
				// if the character has a line
				if (IsLineEnabled(character))
				{
					// if we start a new line and the characters are substantially different
					if ((GetOffset(_firstCharacter)     != GetOffset(character)             ||
                         GetThickness(_firstCharacter)  != GetThickness(character)          ||
						 (_checkFillColor && GetLineColor(_firstCharacter) != GetLineColor(character))))
					{
						// render the line and start a new one
						EndLine(line, currentScalar, isHard: true);
						// EndLine has just cleared every field, so this character must seed the
						// next segment or it would be dropped.
						StartLine(character, fillBrush);
					}

					// else track the character
					else
						ContinueLine(character);
				}

				// else
				else
					// render the line
					EndLine(line, currentScalar, isHard: true);
			}

			// else if the character has a line
			else if (IsLineEnabled(character))
				// start a new line
				StartLine(character, fillBrush);
		}

		/// <summary>
		/// Renders any remaining line, based on the pre-existing storage of the <see cref="LineHandler"/> (that is, the <see cref="Character"/> objects processed with the <see cref="HandleCharacter"/> method).
		/// </summary>
		/// <param name="line">The <see cref="Line"/> object that will be used to calculate the Y-position of the underline.</param>
		/// <param name="currentScalar">The current size transformation scalar being applied to lines.</param>
		public void HandleLineEnd(Line line, Vector2<double> currentScalar)
		{
			// if a character has been assigned to the handler
			if (_firstCharacter is object)
				// draw the line
				EndLine(line, currentScalar, isHard: false);
		}

		/// <summary>
		/// Sets up the <see cref="LineHandler"/> for a new line to be rendered.
		/// </summary>
		/// <param name="character">The first <see cref="Character"/> object drawing the underline.</param>
		/// <param name="brush">The <see cref="Brush"/> used for the fill of the new pen.</param>
		private void StartLine(Character character, Brush brush)
		{
			// assign all relevant fields
			_lineBrush          = brush;
			// All three markers start on the same character, so a one-character segment runs from
			// its left edge to its advance.
			_firstCharacter     = character;
			_lastSoftCharacter  = character;
			_lastHardCharacter  = character;
		}

		/// <summary>
		/// Signifies the continuation of a line, adjusting end-points as necessary.
		/// </summary>
		/// <param name="character">The <see cref="Character"/> object that is being appended onto the current handled line.</param>
		private void ContinueLine(Character character)
		{
			// update the soft-end to the current character
			_lastSoftCharacter = character;
			// if the current character is not whitespace
			if (!character.IsWhitespace)
				// handle any whitespace appropriately in the future and tick up the hard-end
				_lastHardCharacter = character;
		}

		/// <summary>
		/// Renders the current line to the given <see cref="Line"/> based on all current field information.
		/// </summary>
		/// <remarks>
		/// This method is intended to be called by the <see cref="HandleCharacter"/> and <see cref="HandleLineEnd"/> methods.
		/// </remarks>
		/// <param name="line">The <see cref="Line"/> to calculate Y-positions with.</param>
		/// <param name="currentScalar">The current size transformation scalar being applied to lines.</param>
		/// <param name="isHard">Determines whether or not to hard-end the line. This argument should be false if the end of the <see cref="Line"/> has been reached.</param>
		private void EndLine(Line line, Vector2<double> currentScalar, bool isHard)
		{
			// decide which end-point should be used
			Character end = isHard ? _lastSoftCharacter : _lastHardCharacter;
			// The first character's offset and thickness stand for the whole segment. The split
			// test in HandleCharacter keeps every character in a segment at the same offset and
			// thickness.
			Character start = _firstCharacter;
			// find the y coordinate
			double y = line.Top + line.Baseline + GetOffset(_firstCharacter);

			// Points are divided by the current scalar so that the scaled drawing lands in place.
			// For example, X = 120 with scalar (2, 2) is drawn at 60. The pen thickness is divided
			// by the Y scalar the same way.
			var lineStart = new Vector2<double>(start.Position.X                      , y)                   .ComponentwiseQuotient(currentScalar);
			var lineEnd   = new Vector2<double>(end.Position.X + end.CharInfo.Advance.X, y)                   .ComponentwiseQuotient(currentScalar);
			
			// render the line, unless it ends on whitespace; the fields are reset either way
			if (!_lastHardCharacter.IsWhitespace)
				_drawLine?.Invoke(new Pen(_lineBrush, GetThickness(start) / currentScalar.Y), lineStart, lineEnd);

			// reset fields
			_lineBrush          = default;
			// A null first character is what tells HandleCharacter and HandleLineEnd that no
			// segment is open.
			_firstCharacter     = default;
			_lastSoftCharacter  = default;
			_lastHardCharacter  = default;
		}

		/// <summary>
		/// Checks for whether or not the given line type is enabled for this <see cref="LineHandler"/>.
		/// </summary>
		/// <param name="character">The <see cref="Character"/> to check for the specified line.</param>
		/// <returns>True if the given <see cref="Character"/> has the line specified by the <see cref="LineType"/> for this <see cref="LineHandler"/>, otherwise false.</returns>
		private bool IsLineEnabled(Character character)
		{
			// Values outside the two LineType members throw here and in the three getters below.
			switch (_lineType)
			{
				case LineType.Strikethrough:
					return character.IsStrickenthrough;
				case LineType.Underline:
					return character.IsUnderlined;

				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Gets the line offset for the given <see cref="Character"/>.
		/// </summary>
		/// <param name="character">The <see cref="Character"/> to get the line offset for.</param>
		/// <returns>The line offset for the draw of the specified <see cref="LineHandler"/> for the given <see cref="Character"/>.</returns>
		private double GetOffset(Character character)
		{
			switch (_lineType)
			{
				case LineType.Strikethrough:
					return character.StrikethroughOffset;
				case LineType.Underline:
					return character.UnderlineOffset;

				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Gets the line thickness for the given <see cref="Character"/>.
		/// </summary>
		/// <param name="character">The <see cref="Character"/> to get the line thickness for.</param>
		/// <returns>The line thickness for the draw of the specified <see cref="LineHandler"/> for the given <see cref="Character"/>.</returns>
		private double GetThickness(Character character)
		{
			switch (_lineType)
			{
				case LineType.Strikethrough:
					return character.StrikethroughThickness;
				case LineType.Underline:
					return character.UnderlineThickness;

				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Gets the line color for the given <see cref="Character"/>.
		/// </summary>
		/// <param name="character">The <see cref="Character"/> to get the line color for.</param>
		/// <returns>The line color for the draw of the specified <see cref="LineHandler"/> for the given <see cref="Character"/>.</returns>
		private Color GetLineColor(Character character)
		{
			switch (_lineType)
			{
				case LineType.Strikethrough:
					// Strikethroughs take the general LineColor; only underlines have a colour of
					// their own.
					return character.LineColor;
				case LineType.Underline:
					return character.UnderlineColor;

				default:
					throw new NotSupportedException();
			}
		}

		#endregion
	}
}
