using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Labels
{
	/// <summary>A saved label design (table labeltemplates): its name, data source, size and definition (JSON); -1 as id until saved.</summary>
	public class LabelTemplate : DbEntity<LabelTemplate>
	{
		public LabelTemplate ()
		{
			Id = -1;
		}

		protected override string TableName => "labeltemplates";

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("Source")]
		public LabelSource Source { get; set; }

		[DbColumn ("Width")]
		public double Width { get; set; }

		[DbColumn ("Height")]
		public double Height { get; set; }

		[DbColumn ("Definition")]
		public string Definition { get; set; } = string.Empty;

		[DbColumn ("UserID")]
		public long UserId { get; set; }

		public static List<LabelTemplate> GetAll (bool includeDeleted)
		{
			return BusinessDomain.DataAccessProvider.ExecuteList<LabelTemplate> (
				"SELECT * FROM labeltemplates WHERE Deleted = 0 OR @deleted = 1 ORDER BY Name", new DbParam ("deleted", includeDeleted ? 1 : 0));
		}

		public static void Delete (long id)
		{
			GetById (id)?.Delete ();
		}
	}

	/// <summary>A picture of the symbol library kept in the database (table labelsymbols).</summary>
	public class LabelSymbol : DbEntity<LabelSymbol>
	{
		protected override string TableName => "labelsymbols";

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("Data")]
		public byte [] Data { get; set; }
	}

	public enum PaperSize
	{
		/// <summary>A roll of labels: each label is a page of its own size.</summary>
		Serial,
		Custom = Serial,
		A4,
		A5,
		Letter,
		Legal
	}

	public enum PaperOrientation
	{
		Portrait,
		Landscape
	}

	/// <summary>How labels are laid on the paper (millimetres) and how many copies of each are printed.</summary>
	public class LabelSheetOptions
	{
		public PaperSize Paper { get; set; }

		public PaperOrientation Orientation { get; set; }

		public double MarginTop { get; set; }

		public double MarginBottom { get; set; }

		public double MarginLeft { get; set; }

		public double MarginRight { get; set; }

		public double GapX { get; set; }

		public double GapY { get; set; }

		public int Copies { get; set; } = 1;

		/// <summary>The row's field that gives a row's copies (a document line's quantity), none when empty.</summary>
		public string CopiesField { get; set; }
	}

	/// <summary>The names GTK's print setup knows the papers by.</summary>
	public static class LabelTranslations
	{
		public const string CustomPaperName = "custom-label";
		public static string CustomPaperDisplay => Translator.GetString ("Label");
		public const string PaperA4 = "iso_a4";
		public const string PaperA5 = "iso_a5";
		public const string PaperLetter = "na_letter";
		public const string PaperLegal = "na_legal";
	}

	/// <summary>
	/// Reads a label laid out as an RTF text (a TRIX label): the paper size (\paperw, \paperh in twips) is the label's,
	/// each paragraph a text line; place-holders «Field», &lt;&lt;Field&gt;&gt; or [Field] become {{Field}} tokens.
	/// </summary>
	public static class LabelTrixImport
	{
		private static readonly Regex controlWord = new Regex (@"\G([a-z]+)(-?\d+)? ?");
		private static readonly Regex placeholder = new Regex (@"«\s*([^«»]+?)\s*»|<<\s*([^<>]+?)\s*>>|\[\s*([A-Za-z][\w ]*?)\s*\]|\{\{\s*([^{}]+?)\s*\}\}");

		/// <summary>The definition, or null when the text is no RTF; placeholders gets the field names the text held.</summary>
		public static LabelDefinition Read (string text, out IList<string> placeholders)
		{
			placeholders = new List<string> ();
			if (text == null || !text.TrimStart ().StartsWith ("{\\rtf", StringComparison.Ordinal))
				return null;

			var definition = new LabelDefinition { Width = Twips (text, "paperw", 50), Height = Twips (text, "paperh", 30) };
			double fontSize = Math.Max (4, Number (text, "fs", 20) / 2);
			var found = placeholders;
			double y = 1;
			foreach (string line in Plain (text).Split ('\n')) {
				string value = line.Trim ();
				if (value.Length == 0)
					continue;
				value = placeholder.Replace (value, m => {
					string name = m.Groups.Cast<Group> ().Skip (1).First (g => g.Success).Value;
					if (!found.Contains (name))
						found.Add (name);
					return "{{" + name + "}}";
				});
				double height = fontSize * 0.3528 * 1.4;
				definition.Elements.Add (new LabelElement { Type = value.Contains ("{{") ? "field" : "text", Text = value,
					X = 1, Y = Math.Round (y, 1), Width = Math.Max (1, definition.Width - 2), Height = Math.Round (height, 1), FontSize = fontSize });
				y += height;
			}
			return definition;
		}

		private static double Number (string text, string word, double fallback)
		{
			Match m = Regex.Match (text, @"\\" + word + @"(-?\d+)");
			return m.Success ? double.Parse (m.Groups [1].Value, CultureInfo.InvariantCulture) : fallback;
		}

		private static double Twips (string text, string word, double fallbackMm)
		{
			double twips = Number (text, word, -1);
			return twips > 0 ? Math.Round (twips / 1440 * 25.4, 1) : fallbackMm;
		}

		/// <summary>The RTF's text: tables and destinations dropped, paragraphs as new lines, escapes (\'hh, \uN) decoded.</summary>
		private static string Plain (string rtf)
		{
			var result = new StringBuilder ();
			var skip = new Stack<bool> ();
			bool skipping = false;
			for (int i = 0; i < rtf.Length; i++) {
				char c = rtf [i];
				if (c == '{') {
					skip.Push (skipping);
					Match dest = Regex.Match (rtf.Substring (i + 1, Math.Min (20, rtf.Length - i - 1)), @"^\\(\*|fonttbl|colortbl|stylesheet|info|pict)");
					skipping |= dest.Success;
				} else if (c == '}') {
					skipping = skip.Count > 0 && skip.Pop ();
				} else if (c == '\\' && i + 1 < rtf.Length) {
					char next = rtf [i + 1];
					if (next == '\\' || next == '{' || next == '}') {
						if (!skipping)
							result.Append (next);
						i++;
					} else if (next == '\'' && i + 3 < rtf.Length) {
						if (!skipping)
							result.Append ((char) Convert.ToInt32 (rtf.Substring (i + 2, 2), 16));
						i += 3;
					} else {
						Match word = controlWord.Match (rtf, i + 1);
						if (!word.Success) {
							i++;
							continue;
						}
						if (!skipping && word.Groups [1].Value == "u" && word.Groups [2].Success) {
							// A Unicode character, followed by its fallback character, which is left out.
							result.Append ((char) (ushort) short.Parse (word.Groups [2].Value, CultureInfo.InvariantCulture));
							i++;
						} else if (!skipping && (word.Groups [1].Value == "par" || word.Groups [1].Value == "line"))
							result.Append ('\n');
						else if (!skipping && word.Groups [1].Value == "tab")
							result.Append (' ');
						i += word.Length;
					}
				} else if (!skipping && c != '\r' && c != '\n') {
					result.Append (c);
				}
			}
			return result.ToString ();
		}
	}
}
