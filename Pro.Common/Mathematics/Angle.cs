using System.Collections.Generic;

namespace Pro.Common.Mathematics
{
	/// <summary>
	/// An angle in degrees as seen on screen: measured from the positive x axis and turning
	/// clockwise, because the y axis points down. 45 therefore points down and to the right.
	/// </summary>
	/// <typeparam name="T">The numeric type of the value, such as double.</typeparam>
	public struct Angle<T>
	{
		#region Fields

		private readonly T _degrees;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an angle of <paramref name="degrees"/>, turning clockwise on screen.
		/// </summary>
		/// <param name="degrees">The angle in degrees.</param>
		/// <param name="normalize">Whether the value is brought into [0, 360), so that angles one turn apart are equal.</param>
		public Angle(T degrees, bool normalize)
		{
			_degrees = normalize ? Normalize(degrees) : degrees;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the angle in the Cartesian convention, with the y axis up and turning
		/// counterclockwise, in [0, 360): the mirror image of the screen angle, as WPF's
		/// DropShadowEffect.Direction takes it. 45 on screen is 315 here.
		/// </summary>
		public T CartesianValue => Normalize(Arithmetic<T>.Subtract(default(T), _degrees));

		/// <summary>
		/// Gets the Cartesian value with the y axis inverted, that is the screen angle itself, in
		/// [0, 360). Rotating a y-down vector by it (<see cref="Vector2{T}.Rotate"/>) turns the
		/// vector toward the angle.
		/// </summary>
		public T InvertedCartesianValue => Normalize(_degrees);

		#endregion

		#region Methods

		/// <summary>
		/// Angles are equal when their stored degrees are equal.
		/// </summary>
		public override bool Equals(object obj)
			=> obj is Angle<T> other && this == other;

		/// <summary>
		/// Hashes the stored degrees.
		/// </summary>
		public override int GetHashCode()
			=> EqualityComparer<T>.Default.GetHashCode(_degrees);

		private static T Normalize(T degrees)
		{
			var value = Arithmetic<T>.ToDouble(degrees) % 360;
			return Arithmetic<T>.FromDouble(value < 0 ? value + 360 : value);
		}

		#endregion

		#region Operators

		/// <summary>Angles are equal when their stored degrees are equal.</summary>
		public static bool operator ==(Angle<T> lhs, Angle<T> rhs)
			=> EqualityComparer<T>.Default.Equals(lhs._degrees, rhs._degrees);

		/// <summary>Angles differ when their stored degrees differ.</summary>
		public static bool operator !=(Angle<T> lhs, Angle<T> rhs)
			=> !(lhs == rhs);

		#endregion
	}
}
