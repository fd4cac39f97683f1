using System.Collections.Generic;

namespace Pro.Common.Mathematics
{
	/// <summary>
	/// An axis-aligned rectangle in y-down coordinates, held as its top-left position and its
	/// size.
	/// </summary>
	/// <typeparam name="T">The numeric type of the coordinates, such as double.</typeparam>
	public struct Rect<T>
	{
		#region Fields

		private Vector2<T> _position;
		private Vector2<T> _size;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a rectangle from its top-left corner and its size.
		/// </summary>
		public Rect(T x, T y, T width, T height)
			: this(new Vector2<T>(x, y), new Vector2<T>(width, height)) { }

		/// <summary>
		/// Creates a rectangle from its top-left corner and its size.
		/// </summary>
		public Rect(Vector2<T> position, Vector2<T> size)
		{
			_position = position;
			_size = size;
		}

		/// <summary>
		/// Creates a rectangle of the given size at the origin.
		/// </summary>
		public Rect(Vector2<T> size)
			: this(Vector2<T>.Zero, size) { }

		#endregion

		#region Properties

		/// <summary>Gets the rectangle with zero position and size.</summary>
		public static Rect<T> Empty => default(Rect<T>);

		/// <summary>
		/// Gets or sets the top-left corner. Setting it moves the rectangle and keeps its size.
		/// </summary>
		public Vector2<T> Position
		{
			get => _position;
			set => _position = value;
		}

		/// <summary>Gets the width and height.</summary>
		public Vector2<T> Size => _size;

		/// <summary>
		/// Gets or sets the left edge. Setting it keeps the right edge where it is.
		/// </summary>
		public T Left
		{
			get => _position.X;
			set
			{
				_size.X = Arithmetic<T>.Subtract(Right, value);
				_position.X = value;
			}
		}

		/// <summary>
		/// Gets or sets the top edge. Setting it keeps the bottom edge where it is.
		/// </summary>
		public T Top
		{
			get => _position.Y;
			set
			{
				_size.Y = Arithmetic<T>.Subtract(Bottom, value);
				_position.Y = value;
			}
		}

		/// <summary>
		/// Gets or sets the right edge. Setting it keeps the left edge where it is.
		/// </summary>
		public T Right
		{
			get => Arithmetic<T>.Add(_position.X, _size.X);
			set => _size.X = Arithmetic<T>.Subtract(value, _position.X);
		}

		/// <summary>
		/// Gets or sets the bottom edge. Setting it keeps the top edge where it is.
		/// </summary>
		public T Bottom
		{
			get => Arithmetic<T>.Add(_position.Y, _size.Y);
			set => _size.Y = Arithmetic<T>.Subtract(value, _position.Y);
		}

		/// <summary>Gets the centre point.</summary>
		public Vector2<T> Center => _position + _size / Arithmetic<T>.Two;

		/// <summary>Gets the middle of the left edge.</summary>
		public Vector2<T> LeftCenter => new Vector2<T>(Left, Center.Y);

		/// <summary>Gets the middle of the right edge.</summary>
		public Vector2<T> RightCenter => new Vector2<T>(Right, Center.Y);

		#endregion

		#region Methods

		/// <summary>
		/// Returns the rectangle grown by <paramref name="padding"/> on every side.
		/// </summary>
		public Rect<T> Pad(T padding)
			=> new Rect<T>(
				_position - new Vector2<T>(padding),
				_size + new Vector2<T>(Arithmetic<T>.Multiply(padding, Arithmetic<T>.Two)));

		/// <summary>
		/// Returns the rectangle with its position and size multiplied component by component by
		/// <paramref name="scalar"/>, that is scaled about the origin.
		/// </summary>
		public Rect<T> Scale(Vector2<T> scalar)
			=> new Rect<T>(_position.ComponentwiseProduct(scalar), _size.ComponentwiseProduct(scalar));

		/// <summary>
		/// Rotates the rectangle around its centre by <paramref name="angle"/> degrees (clockwise on
		/// screen, as <see cref="Vector2{T}.Rotate"/>) and returns the axis-aligned rectangle that
		/// bounds the result.
		/// </summary>
		public Rect<T> Rotate(double angle)
		{
			var center = Center;
			var corners = new[]
			{
				new Vector2<T>(Left, Top).Rotate(center, angle),
				new Vector2<T>(Right, Top).Rotate(center, angle),
				new Vector2<T>(Right, Bottom).Rotate(center, angle),
				new Vector2<T>(Left, Bottom).Rotate(center, angle),
			};

			var comparer = Comparer<T>.Default;
			var min = corners[0];
			var max = corners[0];
			foreach (var corner in corners)
			{
				if (comparer.Compare(corner.X, min.X) < 0) min.X = corner.X;
				if (comparer.Compare(corner.Y, min.Y) < 0) min.Y = corner.Y;
				if (comparer.Compare(corner.X, max.X) > 0) max.X = corner.X;
				if (comparer.Compare(corner.Y, max.Y) > 0) max.Y = corner.Y;
			}

			return new Rect<T>(min, max - min);
		}

		#endregion

		#region Operators

		/// <summary>Converts the rectangle to a WPF rectangle.</summary>
		public static implicit operator System.Windows.Rect(Rect<T> rect)
			=> new System.Windows.Rect(
				Arithmetic<T>.ToDouble(rect._position.X), Arithmetic<T>.ToDouble(rect._position.Y),
				Arithmetic<T>.ToDouble(rect._size.X), Arithmetic<T>.ToDouble(rect._size.Y));

		/// <summary>
		/// Converts a WPF rectangle. WPF's empty rectangle, which has infinite coordinates and
		/// negative infinite size, becomes <see cref="Empty"/>.
		/// </summary>
		public static explicit operator Rect<T>(System.Windows.Rect rect)
			=> rect.IsEmpty
				? Empty
				: new Rect<T>(
					Arithmetic<T>.FromDouble(rect.X), Arithmetic<T>.FromDouble(rect.Y),
					Arithmetic<T>.FromDouble(rect.Width), Arithmetic<T>.FromDouble(rect.Height));

		#endregion
	}
}
