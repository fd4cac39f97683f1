using System;
using System.Linq;

namespace Pro.Common.Utility
{
	/// <summary>
	/// Tells whether the process runs unit tests.
	/// </summary>
	public static class UnitTestDetector
	{
		/// <summary>
		/// The name starts of the assemblies of the xUnit, NUnit and MSTest frameworks.
		/// </summary>
		private static readonly string[] TestFrameworkAssemblies =
		{
			"xunit.",
			"nunit.framework",
			"Microsoft.VisualStudio.TestPlatform.TestFramework",
			"Microsoft.VisualStudio.QualityTools.UnitTestFramework",
		};

		/// <summary>
		/// Gets whether a unit test framework's assembly was loaded in the process when this was
		/// first read.
		/// </summary>
		public static bool IsInUnitTest { get; } = AppDomain.CurrentDomain.GetAssemblies()
			.Any(a => TestFrameworkAssemblies.Any(name => a.FullName.StartsWith(name, StringComparison.OrdinalIgnoreCase)));
	}
}
