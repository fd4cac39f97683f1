using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Pro.Common.Components
{
	/// <summary>
	/// A base for classes whose properties raise <see cref="PropertyChanged"/> when their value
	/// changes.
	/// </summary>
	public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
	{
		/// <summary>
		/// Raised after a property has taken a new value.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Stores <paramref name="value"/> in <paramref name="field"/> and raises
		/// <see cref="PropertyChanged"/>, but only when the value differs from the stored one.
		/// </summary>
		protected void SetValue<T>(string propertyName, ref T field, T value)
		{
			SetValue(propertyName, ref field, value, (Action<T, T>)null);
		}

		/// <summary>
		/// Stores <paramref name="value"/> in <paramref name="field"/> when it differs from the
		/// stored one, then calls <paramref name="onChanged"/> and raises
		/// <see cref="PropertyChanged"/>. Nothing happens when the value is unchanged.
		/// </summary>
		protected void SetValue<T>(string propertyName, ref T field, T value, Action onChanged)
		{
			SetValue(propertyName, ref field, value, (o, n) => onChanged?.Invoke());
		}

		/// <summary>
		/// Stores <paramref name="value"/> in <paramref name="field"/> when it differs from the
		/// stored one, then calls <paramref name="onChanged"/> with the old and the new value and
		/// raises <see cref="PropertyChanged"/>. Nothing happens when the value is unchanged.
		/// </summary>
		protected void SetValue<T>(string propertyName, ref T field, T value, Action<T, T> onChanged)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return;

			var oldValue = field;
			field = value;

			onChanged?.Invoke(oldValue, value);
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
