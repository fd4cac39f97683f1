using System;
using System.Collections.Generic;
using System.Windows;

namespace Pro.Common.Mathematics
{
	/// <summary>
	/// A two-component vector, used both for positions and for sizes and scalars.
	/// </summary>
	/// <typeparam name="T">The numeric type of the components, such as double or int.</typeparam>
	public struct Vector2<T>
	{
		#region Fields

		/// <summary>The horizontal component.</summary>
		public T X;

		/// <summary>The vertical component.</summary>
		public T Y;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a vector from its two components.
		/// </summary>
		public Vector2(T x, T y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		/// Creates a vector with both components set to <paramref name="value"/>.
		/// </summary>
		public Vector2(T value)
			: this(value, value) { }

		#endregion

		#region Properties

		/// <summary>Gets the vector (0, 0).</summary>
		public static Vector2<T> Zero => new Vector2<T>(default(T));

		/// <summary>Gets the vector (1, 1).</summary>
		public static Vector2<T> One => new Vector2<T>(Arithmetic<T>.One);

		#endregion

		#region Methods

		/// <summary>
		/// Multiplies each component by the matching component of <paramref name="other"/>.
		/// </summary>
		public Vector2<T> ComponentwiseProduct(Vector2<T> other)
			=> new Vector2<T>(Arithmetic<T>.Multiply(X, other.X), Arithmetic<T>.Multiply(Y, other.Y));

		/// <summary>
		/// Divides each component by the matching component of <paramref name="other"/>.
		/// </summary>
		public Vector2<T> ComponentwiseQuotient(Vector2<T> other)
			=> new Vector2<T>(Arithmetic<T>.Divide(X, other.X), Arithmetic<T>.Divide(Y, other.Y));

		/// <summary>
		/// Raises each component to the power <paramref name="exponent"/>.
		/// </summary>
		public Vector2<T> Pow(int exponent)
			=> new Vector2<T>(
				Arithmetic<T>.FromDouble(Math.Pow(Arithmetic<T>.ToDouble(X), exponent)),
				Arithmetic<T>.FromDouble(Math.Pow(Arithmetic<T>.ToDouble(Y), exponent)));

		/// <summary>
		/// Rotates this point around <paramref name="center"/> by <paramref name="angle"/> degrees.
		/// In y-down (screen) coordinates a positive angle turns clockwise, so (1, 0) rotated by 90
		/// around the origin gives (0, 1).
		/// </summary>
		public Vector2<T> Rotate(Vector2<T> center, double angle)
		{
			var radians = angle * Math.PI / 180;
			var cos = Math.Cos(radians);
			var sin = Math.Sin(radians);
			var centerX = Arithmetic<T>.ToDouble(center.X);
			var centerY = Arithmetic<T>.ToDouble(center.Y);
			var x = Arithmetic<T>.ToDouble(X) - centerX;
			var y = Arithmetic<T>.ToDouble(Y) - centerY;

			return new Vector2<T>(
				Arithmetic<T>.FromDouble(centerX + x * cos - y * sin),
				Arithmetic<T>.FromDouble(centerY + x * sin + y * cos));
		}

		/// <summary>
		/// Takes the larger of each pair of components.
		/// </summary>
		public Vector2<T> Max(Vector2<T> other)
			=> new Vector2<T>(
				Comparer<T>.Default.Compare(X, other.X) >= 0 ? X : other.X,
				Comparer<T>.Default.Compare(Y, other.Y) >= 0 ? Y : other.Y);

		/// <summary>
		/// Converts both components to <typeparamref name="TOut"/> as a C# cast does, so doubles
		/// cast to int are truncated.
		/// </summary>
		public Vector2<TOut> Cast<TOut>()
			=> new Vector2<TOut>(Converter<T, TOut>.Convert(X), Converter<T, TOut>.Convert(Y));

		/// <summary>
		/// Vectors are equal when both components are equal.
		/// </summary>
		public override bool Equals(object obj)
			=> obj is Vector2<T> other && this == other;

		/// <summary>
		/// Combines the hashes of both components.
		/// </summary>
		public override int GetHashCode()
			=> (EqualityComparer<T>.Default.GetHashCode(X) * 397) ^ EqualityComparer<T>.Default.GetHashCode(Y);

		#endregion

		#region Operators

		/// <summary>Adds the vectors component by component.</summary>
		public static Vector2<T> operator +(Vector2<T> lhs, Vector2<T> rhs)
			=> new Vector2<T>(Arithmetic<T>.Add(lhs.X, rhs.X), Arithmetic<T>.Add(lhs.Y, rhs.Y));

		/// <summary>Subtracts the vectors component by component.</summary>
		public static Vector2<T> operator -(Vector2<T> lhs, Vector2<T> rhs)
			=> new Vector2<T>(Arithmetic<T>.Subtract(lhs.X, rhs.X), Arithmetic<T>.Subtract(lhs.Y, rhs.Y));

		/// <summary>Multiplies both components by a scalar.</summary>
		public static Vector2<T> operator *(Vector2<T> lhs, T rhs)
			=> new Vector2<T>(Arithmetic<T>.Multiply(lhs.X, rhs), Arithmetic<T>.Multiply(lhs.Y, rhs));

		/// <summary>Divides both components by a scalar.</summary>
		public static Vector2<T> operator /(Vector2<T> lhs, T rhs)
			=> new Vector2<T>(Arithmetic<T>.Divide(lhs.X, rhs), Arithmetic<T>.Divide(lhs.Y, rhs));

		/// <summary>Vectors are equal when both components are equal.</summary>
		public static bool operator ==(Vector2<T> lhs, Vector2<T> rhs)
			=> EqualityComparer<T>.Default.Equals(lhs.X, rhs.X) && EqualityComparer<T>.Default.Equals(lhs.Y, rhs.Y);

		/// <summary>Vectors differ when either component differs.</summary>
		public static bool operator !=(Vector2<T> lhs, Vector2<T> rhs)
			=> !(lhs == rhs);

		/// <summary>Converts the vector to a WPF point.</summary>
		public static implicit operator Point(Vector2<T> vector)
			=> new Point(Arithmetic<T>.ToDouble(vector.X), Arithmetic<T>.ToDouble(vector.Y));

		#endregion
	}
}
