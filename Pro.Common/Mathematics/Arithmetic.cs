using System;
using System.Linq.Expressions;

namespace Pro.Common.Mathematics
{
	/// <summary>
	/// The arithmetic operators of a numeric type, compiled once per type so that generic math on
	/// <typeparamref name="T"/> costs one delegate call and no boxing.
	/// </summary>
	/// <typeparam name="T">A numeric type with the built-in operators, such as double, int or uint.</typeparam>
	internal static class Arithmetic<T>
	{
		/// <summary>Adds two values.</summary>
		public static readonly Func<T, T, T> Add = Binary(Expression.Add);

		/// <summary>Subtracts the second value from the first.</summary>
		public static readonly Func<T, T, T> Subtract = Binary(Expression.Subtract);

		/// <summary>Multiplies two values.</summary>
		public static readonly Func<T, T, T> Multiply = Binary(Expression.Multiply);

		/// <summary>Divides the first value by the second; integer types truncate as the C# operator does.</summary>
		public static readonly Func<T, T, T> Divide = Binary(Expression.Divide);

		/// <summary>Converts a value to double.</summary>
		public static readonly Func<T, double> ToDouble = Converter<T, double>.Convert;

		/// <summary>Converts a double to the type, truncating as a C# cast does.</summary>
		public static readonly Func<double, T> FromDouble = Converter<double, T>.Convert;

		/// <summary>The value one.</summary>
		public static readonly T One = FromDouble(1);

		/// <summary>The value two.</summary>
		public static readonly T Two = FromDouble(2);

		private static Func<T, T, T> Binary(Func<Expression, Expression, BinaryExpression> create)
		{
			var left = Expression.Parameter(typeof(T), "left");
			var right = Expression.Parameter(typeof(T), "right");
			return Expression.Lambda<Func<T, T, T>>(create(left, right), left, right).Compile();
		}
	}

	/// <summary>
	/// The unchecked C# cast from <typeparamref name="TIn"/> to <typeparamref name="TOut"/>,
	/// compiled once per pair of types.
	/// </summary>
	internal static class Converter<TIn, TOut>
	{
		/// <summary>Converts a value as an unchecked cast does.</summary>
		public static readonly Func<TIn, TOut> Convert = Create();

		private static Func<TIn, TOut> Create()
		{
			var value = Expression.Parameter(typeof(TIn), "value");
			return Expression.Lambda<Func<TIn, TOut>>(Expression.Convert(value, typeof(TOut)), value).Compile();
		}
	}
}
