using System;
using System.IO;
using Pro.Common.Components.Reversibility;
using Pro.Text;

namespace Pro.Text.Example
{
	/// <summary>
	/// Reads an RTF file, edits it, undoes the edit and writes it back as RTF.
	/// </summary>
	internal static class Program
	{
		private static void Main(string[] args)
		{
			string path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.rtf");
			TextDocument document = File.ReadAllText(path).ToTextDocument();
			document.UndoStack = new UndoStack();
			Console.WriteLine(document.AllText);

			document.InsertTextAndParagraphs(document.LastCharacterIndex, Environment.NewLine + "An inserted line.");
			Console.WriteLine("After the insert: " + document.ParagraphCount + " paragraphs");
			document.UndoStack.Undo();
			Console.WriteLine("After the undo:   " + document.ParagraphCount + " paragraphs");

			Console.WriteLine(document.ToRTF());
		}
	}
}
