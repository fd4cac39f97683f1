/*
 * Checks how TabStopCollection finds the next and previous stop from a position. It covers the
 * default stops used when no set stop applies, searches with defaults turned off, and removals and
 * additions undone through an UndoStack.
 */
using Pro.Common.Components.Reversibility;
using Pro.Text;
using Xunit;

namespace Pro.Text.Tests
{
	public class TabStopTests
	{
		/// <summary>
		/// The stops are added in the order 100 then 40, and each search still finds its neighbour
		/// and reports that stop's own type.
		/// </summary>
		[Fact]
		public void NextAndPreviousStopsAreFound()
		{
			var stops = new TabStopCollection();
			stops.AddStop(new TabStop(100, TabStopType.Center));
			stops.AddStop(new TabStop(40, TabStopType.Right));

			Assert.Equal(100, stops.FindNextStopPosition(40, out TabStopType next));
			Assert.Equal(TabStopType.Center, next);
			Assert.Equal(40, stops.FindPreviousStopPosition(100, out TabStopType previous));
			Assert.Equal(TabStopType.Right, previous);
		}

		/// <summary>
		/// With no stops set, the defaults fall on multiples of 80 and count as Left. After 100
		/// comes 160 and after 160 comes 240; before 160 comes 80, and after -100 comes -80. A
		/// position that sits on a default moves on to the next one.
		/// </summary>
		[Theory]
		[InlineData(100, true, 160)]
		[InlineData(160, true, 240)]
		[InlineData(160, false, 80)]
		[InlineData(-100, true, -80)]
		public void DefaultStopsLieEveryEightyUnits(double position, bool forward, double expected)
		{
			var stops = new TabStopCollection();

			double found = forward
				? stops.FindNextStopPosition(position, out TabStopType type)
				: stops.FindPreviousStopPosition(position, out type);

			Assert.Equal(expected, found);
			Assert.Equal(TabStopType.Left, type);
		}

		/// <summary>
		/// With allowDefault false and no stops, both searches return the position they were given.
		/// </summary>
		[Fact]
		public void WithoutDefaultsThePositionItselfIsReturned()
		{
			var stops = new TabStopCollection();

			Assert.Equal(300, stops.FindNextStopPosition(300, out _, allowDefault: false));
			Assert.Equal(300, stops.FindPreviousStopPosition(300, out _, allowDefault: false));
		}

		/// <summary>
		/// After the removal, the search from 90 falls through to the default at 160. Undo brings
		/// back the stop at 100.
		/// </summary>
		[Fact]
		public void RemovedStopIsNoLongerFoundAndUndoBringsItBack()
		{
			var stops = new TabStopCollection { UndoStack = new UndoStack() };
			stops.AddStop(new TabStop(100));

			stops.RemoveStop(100);
			Assert.Empty(stops);
			Assert.Equal(160, stops.FindNextStopPosition(90, out _));

			stops.UndoStack.Undo();
			Assert.Equal(100, stops.FindNextStopPosition(90, out _));
		}

		/// <summary>
		/// Additions in a row merge into one undo step, so a single Undo clears both stops and a
		/// single Redo restores both.
		/// </summary>
		[Fact]
		public void StopsAddedOneAfterAnotherAreUndoneTogether()
		{
			var stops = new TabStopCollection { UndoStack = new UndoStack() };
			stops.AddStop(new TabStop(100));
			stops.AddStop(new TabStop(200));

			stops.UndoStack.Undo();
			Assert.Empty(stops);

			stops.UndoStack.Redo();
			Assert.Equal(2, stops.Count);
		}
	}
}
