using System;

namespace Pro.Text.RTF.Tokens
{
	/// <summary>
	/// Describes a color.
	/// </summary>
	public class ColorComponent : TokenBase
	{
		#region Types

		public enum ComponentType
		{
			Red,
			Green,
			Blue,
		}

		#endregion

		#region Constants

		/// <summary>
		/// Group 1 names the channel and group 2 carries its level.
		/// </summary>
		internal const string MatchPattern = @"(red|green|blue)([0-9]+)";

		#endregion

		#region Properties

		/// <summary>
		/// Gets the type of this token;
		/// </summary>
		public override TokenType TokenType
		{
			get { return TokenType.ColorComponent; }
		}

		/// <summary>
		/// Gets the color component being modified.
		/// </summary>
		public ComponentType Component { get; set; }

		/// <summary>
		/// Gets the color value, from 0-255.
		/// </summary>
		public byte Value { get; set; }

		#endregion

		protected override void ParseRawValue(string value, string[] additionalValues)
		{
			switch (value)
			{
				case "red":
					Component = ComponentType.Red;
					break;
				case "green":
					Component = ComponentType.Green;
					break;
				case "blue":
					Component = ComponentType.Blue;
					break;
				default:
					throw new NotSupportedException();
			}
			// byte.Parse throws OverflowException when the value is above 255, even though the
			// regex accepts it.
			Value = byte.Parse(additionalValues[0]);
		}

		protected internal override string ToRawValue()
		{
			return $"{GetComponentValue()}{Value}";
		}

		#region Methods

		/// <summary>
		/// Converts the component value to text.
		/// </summary>
		/// <returns>The component value as text.</returns>
		private string GetComponentValue()
		{
			switch (Component)
			{
				case ComponentType.Red:
					return "red";
				case ComponentType.Green:
					return "green";
				case ComponentType.Blue:
					return "blue";
				default:
					throw new NotSupportedException();
			}
		}

        #endregion
    }
}
