/*
 * Checks TransformsLineReturns on four TextTransform values: it must be true for removing or
 * replacing line returns and false for None and SingleWordPerLine.
 */
using Pro.Text;
using Xunit;

namespace Pro.Text.Tests
{
	public class TextTransformTests
	{
		[Theory]
		[InlineData(TextTransform.None, false)]
		[InlineData(TextTransform.RemoveLineReturns, true)]
		[InlineData(TextTransform.ReplaceLineReturnsWithSpace, true)]
		[InlineData(TextTransform.SingleWordPerLine, false)]
		public void TransformsThatReplaceOrRemoveLineReturnsAreReported(TextTransform transform, bool expected)
		{
			Assert.Equal(expected, transform.TransformsLineReturns());
		}
	}
}
