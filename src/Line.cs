using System.Collections.Generic;
using System.Linq;
using Pro.Common.Collections;
using Pro.Common.Mathematics;

namespace Pro.Text
{
	/// <summary>
	/// Represents a horizontal segment of Characters ascending from a
	/// common baseline.
	/// </summary>
	internal class Line
	{
		public Character[] Characters { get; }
		public int IndexOffset {get;}
		public double Left {get; set;}
		public double Right {get; set;}
		public double Top {get; private set;}
		public double LineHeight {get; private set;}
		public double Baseline {get; private set;}
		public double AnnotationLineHeight {get; private set;}
		public double AnnotationBaseline {get; private set;}
		public double NonAnnotatedOffset {get;}
		public ParagraphAlignment Alignment {get;}



		public Line(IEnumerable<Character> characters, int indexOffset,
			        double left, double right, double top,
			        double lineHeight, bool offsetNonAnnotated,
			        ParagraphAlignment alignment)
		{
			// Copies the sequence so the line keeps a fixed set of characters.
			Characters = characters.ToArray();
			IndexOffset = indexOffset;
			Left = left;
			Right = right;
			Top = top;
			LineHeight = lineHeight;
			AnnotationLineHeight = 0;
			Alignment = alignment;
			// Heights and baselines must be known before alignment, which uses the maxima.
			CalculateLineInfo();
			AlignCharacters();

			// If requested to offset genuine Characters as a result of there
			// being annotations, do so here...
			if (offsetNonAnnotated)
			{
				// Regular characters move down by the taller of the two line heights, making room
				// for the annotations above them.
				NonAnnotatedOffset = System.Math.Max(LineHeight, AnnotationLineHeight);
				OffsetNonAnnotatedCharacters(NonAnnotatedOffset);
			}
		}



		/// <summary>
		/// Calculates the line heights and baselines of the line's Characters and annotations.
		/// </summary>
		private void CalculateLineInfo()
		{
			foreach (Character c in Characters)
			{
				if (c.IsAnnotation == false)
				{
					// Annotations track their own maxima so they share a baseline separate from
					// the regular text.
					LineHeight = System.Math.Max(LineHeight, c.LineHeight);
					Baseline = System.Math.Max(Baseline, c.Baseline.GetValueOrDefault());
				}
				else
				{
					AnnotationLineHeight = System.Math.Max(AnnotationLineHeight, c.LineHeight);
					AnnotationBaseline = System.Math.Max(AnnotationBaseline, c.Baseline.GetValueOrDefault());
				}
			}
		}



		private void AlignCharacters()
		{
			foreach (Character c in Characters)
			{
				double baseline = c.IsAnnotation ? AnnotationBaseline : Baseline;

				// Moves each character down so its baseline meets the shared one. With a line
				// baseline of 12 and a character baseline of 9, it moves by 3. A character with no
				// baseline does not move.
				c.Position += new Vector2<double>(
					0,
					baseline - (c.Baseline ?? baseline));
			}
		}



		/// <summary>
		/// Offsets all non-annotated Characters for the present dimensions of the line.
		/// </summary>
		private void OffsetNonAnnotatedCharacters(double offset)
		{
			Characters.Where(c => c.IsAnnotation == false)
				.ForEach(c =>
				{
					c.Position += new Vector2<double>(0, offset);
				});
		}



		/// <summary>
		/// Moves the line down by the specified amount.
		/// </summary>
		public void OffsetLineTop(double offset)
		{
			// Moves the characters as well as Top, so their positions stay consistent with the
			// line.
			Top += offset;
			Characters.ForEach(c=> c.Position += new Vector2<double>(0, offset));
		}
	}
}
