/*
 * Checks the gettext translation provider. It writes a small .mo catalog into a temporary locale
 * folder laid out as locale/language/LC_MESSAGES, loads it for a culture, and asks for plain,
 * context-qualified and unknown texts. The folder is deleted even when an assertion fails.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Warehouse.Business.MOTranslator;
using Xunit;

namespace ValtaTro.Tests.Core
{
	public class TranslationTests
	{
		/// <summary>A gettext .mo file of the entries (key, translation), keys in order.</summary>
		private static byte [] MoFile (params (string key, string text) [] entries)
		{
			// The 28-byte header is followed by two tables of n (length, offset) pairs of 8 bytes
			// each, so the strings start at 28 + 16n, which is 60 for two entries.
			int n = entries.Length, offset = 28 + 16 * n;
			byte [][] keys = entries.Select (e => Encoding.UTF8.GetBytes (e.key)).ToArray ();
			byte [][] texts = entries.Select (e => Encoding.UTF8.GetBytes (e.text)).ToArray ();
			using MemoryStream stream = new MemoryStream ();
			using BinaryWriter writer = new BinaryWriter (stream);
			// The header words are the .mo magic number, revision 0, the entry count, the offsets
			// of the key and translation tables, and an empty hash table.
			foreach (int word in new [] { unchecked ((int) 0x950412de), 0, n, 28, 28 + 8 * n, 0, 0 })
				writer.Write (word);
			// Keys and translations share one running offset, each string taking its length plus a
			// terminating zero byte.
			foreach (byte [] text in keys.Concat (texts)) {
				writer.Write (text.Length);
				writer.Write (offset);
				offset += text.Length + 1;
			}
			foreach (byte [] text in keys.Concat (texts)) {
				writer.Write (text);
				writer.Write ((byte) 0);
			}
			return stream.ToArray ();
		}

		[Fact]
		public void MoFileOfTheLanguageTranslatesAndUnknownTextsPassThrough ()
		{
			string locale = Path.Combine (Path.GetTempPath (), "valtatro-mo-" + Guid.NewGuid ().ToString ("N"));
			string folder = Path.Combine (locale, "pt", "LC_MESSAGES");
			Directory.CreateDirectory (folder);
			File.WriteAllBytes (Path.Combine (folder, "ValtaTro.mo"), MoFile (("Menu\u0004Open", "Abrir menu"), ("Open", "Abrir")));
			try {
				// The provider is given the culture pt-BR, yet it finds the catalog under the
				// folder "pt".
				MOTranslationProvider provider = new MOTranslationProvider (locale, new CultureInfo ("pt-BR"));

				Assert.Equal ("Abrir", provider.GetString ("Open", null));
				Assert.Equal ("Abrir menu", provider.GetString ("Open", "Menu"));
				// A text missing from the catalog comes back unchanged.
				Assert.Equal ("Close", provider.GetString ("Close", null));
			} finally {
				Directory.Delete (locale, true);
			}
		}
	}
}
