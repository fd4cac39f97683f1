using System.IO;

namespace Pro.Common.FileSystem
{
	/// <summary>
	/// Helpers on file system paths.
	/// </summary>
	public static class PathExtensions
	{
		/// <summary>
		/// Gets the absolute form of a path, with relative segments resolved, the platform's
		/// directory separator and no trailing separator, so that two spellings of the same path
		/// compare equal.
		/// </summary>
		public static string NormalizePath(this string path)
			=> Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
	}
}
