/*
 * Describes an immutable two-color gradient text fill given by start and end colors, an angle and
 * a flag for stretching to document bounds. It plugs into the TextFillBase equality scheme:
 * OnEquals compares the four values here, and GetHashCode hashes the same values plus the fill
 * type.
 */
using System.Windows.Media;
using Pro.Common.Mathematics;
using Pro.Common.Utility;

namespace Pro.Text
{
    public class GradientTextFill : TextFillBase
	{
		#region Static Parameters
		
        private static readonly Color DefaultStartColor = Color.FromArgb(255, 2, 91, 233);
		private static readonly Color DefaultEndColor = Color.FromArgb(255, 2, 196, 250);
		private static readonly Angle<double> DefaultAngle = new Angle<double>(315.0, true);

        #endregion Static Parameters

		#region Constructors
		
		/// <summary>
		/// Uses the fixed default colors, an angle of 315 and no stretching.
		/// </summary>
		public GradientTextFill() : this(DefaultStartColor, DefaultEndColor, DefaultAngle, false) { }
		
		public GradientTextFill(Color startColor, Color endColor, Angle<double> angle, bool stretchToDocumentBounds)
		{
			StartColor = startColor;
			EndColor = endColor;
			Angle = angle;
			StretchToDocumentBounds = stretchToDocumentBounds;
		}

        #endregion Constructors
		
		#region Properties
		
		public override TextFillType TextFillType => TextFillType.Gradient;
		/// <summary>
		/// Reports only the start color; the end color is not reflected here.
		/// </summary>
		public override Color PrimaryColor => StartColor;
		
		/// <summary>
		/// Translucent when either end has any transparency, while transparent needs both ends
		/// to be fully clear, so a fill can be both.
		/// </summary>
		public override bool IsTranslucent => (StartColor.A < 255) || (EndColor.A < 255);
		/// <summary>
		/// Example: start alpha 128 and end alpha 255 is translucent but not transparent.
		/// </summary>
		public override bool IsTransparent => (StartColor.A == 0) && (EndColor.A == 0);
		
		public Color StartColor { get; }
		public Color EndColor { get; }
		public Angle<double> Angle { get; }
		public bool StretchToDocumentBounds { get; }

        #endregion Properties
		
		#region Methods

        #region Object Overrides

        public override int GetHashCode() => HashCodeHelper.GenerateHashCode(TextFillType, StartColor, EndColor, Angle, StretchToDocumentBounds);
		
		protected override bool OnEquals(TextFillBase other)
		{
			// The base Equals calls this only once the TextFillType values match, so other is
			// expected to be a GradientTextFill.
			var otherFill = (GradientTextFill)other;
			return (StartColor == otherFill.StartColor) &&
			       (EndColor == otherFill.EndColor) &&
			       (Angle == otherFill.Angle) &&
			       (StretchToDocumentBounds == otherFill.StretchToDocumentBounds);
		}

        #endregion Object Overrides

        #endregion Methods
	}
}
