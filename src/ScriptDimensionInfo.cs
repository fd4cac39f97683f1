using Pro.Common.Mathematics;

namespace Pro.Text
{
	/// <summary>
	/// Represents the data necessary for providing a scripted position and sizing scalars to all the contained characters of a <see cref="TextLayout"/> object.
	/// </summary>
	public struct ScriptDimensionInfo
	{
		#region Constants

		/// <summary>
		/// These factors scale every value the constructor receives. For example, a superscript Y
		/// offset of 0.5 becomes 0.42, and a subscript scalar of 0.8 becomes 0.76.
		/// </summary>
		private const double SubscriptOffsetScalar      = 1.00;
		private const double SubscriptScalarScalar      = 0.95;
		private const double SuperscriptOffsetScalar    = 0.84;
		private const double SuperscriptScalarScalar    = 0.90;

		#endregion

		#region Properties

		/// <summary>Gets the offsets (positive is considered as downwards) represented in relative form for the subscript.</summary>
		public Vector2<double> SubscriptOffset                  { get; }
		/// <summary>Gets the scalars for any scale transformations.</summary>
		public Vector2<double> SubscriptScalar                  { get; }
		/// <summary>Gets the offsets (positive is considered as upwards) represented in relative form for the superscript.</summary>
		public Vector2<double> SuperscriptOffset                { get; }
		/// <summary>Gets the scalars for any scale transformations.</summary>
		public Vector2<double> SuperscriptScalar                { get; }

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a <see cref="ScriptDimensionInfo"/> with the given dimension parameters.
		/// </summary>
		/// <param name="subscriptXOffset">The offsets (positive is considered as downwards) represented in relative form for the subscript on the X-axis.</param>
		/// <param name="subscriptYOffset">The offsets (positive is considered as downwards) represented in relative form for the subscript on the Y-axis.</param>
		/// <param name="subscriptXScalar">The horizontal scalars of this <see cref="ScriptDimensionInfo"/> object for any scale transformations.</param>
		/// <param name="subscriptYScalar">The vertical scalars of this <see cref="ScriptDimensionInfo"/> object for any scale transformations.</param>
		/// <param name="superscriptXOffset">The offsets (positive is considered as upwards) represented in relative form for the superscript on the X-axis.</param>
		/// <param name="superscriptYOffset">The offsets (positive is considered as upwards) represented in relative form for the superscript on the Y-axis.</param>
		/// <param name="superscriptXScalar">The horizontal scalars of this <see cref="ScriptDimensionInfo"/> object for any scale transformations.</param>
		/// <param name="superscriptYScalar">The vertical scalars of this <see cref="ScriptDimensionInfo"/> object for any scale transformations.</param>
		public ScriptDimensionInfo(
			double subscriptXOffset, double subscriptYOffset, double subscriptXScalar, double subscriptYScalar,
			double superscriptXOffset, double superscriptYOffset, double superscriptXScalar, double superscriptYScalar)
		{
			SubscriptOffset     = new Vector2<double>(subscriptXOffset  , subscriptYOffset  ) * SubscriptOffsetScalar;
			SubscriptScalar     = new Vector2<double>(subscriptXScalar  , subscriptYScalar  ) * SubscriptScalarScalar;
			SuperscriptOffset   = new Vector2<double>(superscriptXOffset, superscriptYOffset) * SuperscriptOffsetScalar;
			SuperscriptScalar   = new Vector2<double>(superscriptXScalar, superscriptYScalar) * SuperscriptScalarScalar;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the appropriate baseline offset given the current script level.
		/// </summary>
		/// <param name="scriptLevel">The level of scripting to take, subscript levels negative and superscript levels positive.</param>
		/// <returns>The summation of the offset deltas against the base baseline given the current <paramref name="scriptLevel"/>.</returns>
		public Vector2<double> GetBaselineOffset(int scriptLevel)
		{
			// Level 0 is the plain baseline, so there is no shift.
			if (scriptLevel == 0)
				return Vector2<double>.Zero;

			Vector2<double> offset  = scriptLevel < 0 ? SubscriptOffset : SuperscriptOffset;
			Vector2<double> sum     = offset;
			// This is the size of the first script level, used to shrink each deeper level's step.
			Vector2<double> scale   = GetSizeScalar(scriptLevel.Sign());

			// the first iteration already accounts for the root offset and scale thus starting at 1
			for (var i = 1; i < scriptLevel.Abs(); i++)
			{
				// Each deeper level adds the base offset shrunk by the running scale, and the
				// scale then becomes the size of the next level. For example, offset 0.3, scale
				// 0.5 and level 3 give 0.3 + 0.15 + 0.075 = 0.525.
				sum += offset.ComponentwiseProduct(scale);
				scale = GetSizeScalar(scriptLevel.Sign() * (i + 1));
			}

			return sum;
		}

		/// <summary>
		/// Gets the appropriate sizing scalar given the script level.
		/// </summary>
		/// <param name="scriptLevel">The level of scripting to take, subscript levels negative and superscript levels positive.</param>
		/// <returns>The scale to apply given the current script level.</returns>
		public Vector2<double> GetSizeScalar(int scriptLevel) => scriptLevel == 0 ?
			Vector2<double>.One :
			(scriptLevel < 0 ? SubscriptScalar : SuperscriptScalar).Pow(scriptLevel.Abs());
		#endregion
	}
}
