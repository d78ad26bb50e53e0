using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Warehouse.Data;

namespace Warehouse.Business.MOTranslator
{
	/// <summary>
	/// Translations from the gettext .mo files of the user interface language, found in
	/// locale/&lt;language&gt;/LC_MESSAGES/ beside the program ("pt_BR", then "pt"). A text without a
	/// translation passes through.
	/// </summary>
	public class MOTranslationProvider : ITranslationProvider
	{
		private const uint Magic = 0x950412de;
		private const char ContextSeparator = '\u0004';
		private readonly Dictionary<string, string> translations = new Dictionary<string, string> ();

		public MOTranslationProvider () : this (Path.Combine (StoragePaths.AppFolder, "locale"), CultureInfo.CurrentUICulture)
		{
		}

		public MOTranslationProvider (string localeFolder, CultureInfo culture)
		{
			foreach (string language in new [] { culture.Name.Replace ('-', '_'), culture.TwoLetterISOLanguageName }) {
				string folder = Path.Combine (localeFolder, language, "LC_MESSAGES");
				if (!Directory.Exists (folder))
					continue;
				foreach (string file in Directory.GetFiles (folder, "*.mo"))
					Read (File.ReadAllBytes (file));
				break;
			}
		}

		public string GetString (string text, string context)
		{
			string key = context == null ? text : context + ContextSeparator + text;
			return translations.TryGetValue (key, out string translation) ? translation : text;
		}

		/// <summary>
		/// Reads the original and translated string tables of a .mo file (either byte order); for
		/// plural entries the first forms are kept.
		/// </summary>
		private void Read (byte [] data)
		{
			bool swap = BitConverter.ToUInt32 (data, 0) != Magic;
			uint Word (int offset)
			{
				uint value = BitConverter.ToUInt32 (data, offset);
				return swap ? System.Buffers.Binary.BinaryPrimitives.ReverseEndianness (value) : value;
			}
			if (swap && Word (0) != Magic)
				throw new InvalidDataException ("Not a gettext .mo file.");

			int count = (int) Word (8), originals = (int) Word (12), translated = (int) Word (16);
			string Text (int table, int index)
			{
				int length = (int) Word (table + index * 8), offset = (int) Word (table + index * 8 + 4);
				string text = Encoding.UTF8.GetString (data, offset, length);
				int nul = text.IndexOf ('\0');
				return nul < 0 ? text : text.Substring (0, nul);
			}
			for (int i = 0; i < count; i++) {
				string original = Text (originals, i);
				if (original.Length > 0)
					translations [original] = Text (translated, i);
			}
		}
	}
}
