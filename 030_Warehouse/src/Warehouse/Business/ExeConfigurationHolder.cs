/*
 * Reads and writes the key and value pairs of the appSettings section of the configuration file.
 * ConfigurationHolder calls LoadValues and SaveValues. Loading is tolerant of a missing file or
 * section. Saving rewrites the whole file through a temporary file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Warehouse.Data;

namespace Warehouse.Business
{
	/// <summary>
	/// The configuration kept as the appSettings of an exe.config file in the data folder
	/// (<see cref="StoragePaths.ConfigFile"/>). Loads the file when made.
	/// </summary>
	public class ExeConfigurationHolder : ConfigurationHolder
	{
		public ExeConfigurationHolder ()
		{
			// Load runs in the constructor, so the values are present as soon as the holder
			// exists.
			Load ();
		}

		protected override IDictionary<string, string> LoadValues ()
		{
			if (!File.Exists (StoragePaths.ConfigFile))
				return new Dictionary<string, string> ();

			// A missing root or appSettings section gives an empty dictionary. Repeated keys keep
			// their last value, so key "a" added with "1" and then "2" gives "2". A missing key or
			// value attribute becomes an empty string.
			return XDocument.Load (StoragePaths.ConfigFile).Root?.Element ("appSettings")?.Elements ("add")
				.GroupBy (e => (string) e.Attribute ("key") ?? string.Empty)
				.ToDictionary (g => g.Key, g => (string) g.Last ().Attribute ("value") ?? string.Empty) ?? new Dictionary<string, string> ();
		}

		protected override void SaveValues (IDictionary<string, string> values)
		{
			string file = StoragePaths.ConfigFile;
			// Keys are written in ordinal order. Only appSettings is written, so anything else in
			// the file is dropped.
			new XDocument (new XElement ("configuration", new XElement ("appSettings",
				values.OrderBy (v => v.Key, System.StringComparer.Ordinal).Select (v => new XElement ("add", new XAttribute ("key", v.Key), new XAttribute ("value", v.Value))))))
				.Save (file + ".tmp");
			// The new content is written completely to the .tmp file before it replaces the file,
			// so a failed write leaves the old file in place.
			File.Move (file + ".tmp", file, true);
		}
	}
}
