/*
 * Reads delimited text files for the data exchange extension point. Each importer keeps one
 * StreamReader between calls, so the calls must come in order: GetDataHeaders opens the file and
 * returns the fields of the first line, Import reads every remaining line from that same reader,
 * and Close releases it. Each line is split on the characters returned by the virtual
 * GetDelimiter. Subclasses can change the display name and the delimiter by overriding those
 * members.
 */
namespace App.Export
{
    using Warehouse.Business;
    using ValtaTro.Addins;
    using System.Collections.Generic;
    using System.Data;
    using System;
    using System.IO;
    using App.Text;

    [Extension("/Warehouse/Business/Exchange")]
    public class LineTextImporter : IDataImporter, IDataExchanger
	{
		/// <summary>
		/// Opened by GetDataHeaders and left open so that Import continues after the header line.
		/// </summary>
		protected System.IO.StreamReader sr;

		public virtual string ExchangeType => Translator.GetString(StringTable.GetString454());

		public virtual string[] FileMasks => [StringTable.GetString455()];

		public virtual string DefaultFileExtension => StringTable.GetString456();

		public virtual bool IsAvailable => true;

		public virtual bool UsesFile => true;

		public virtual bool AllowFileOpen => false;

		public virtual bool UsesEmail => false;

		public virtual bool UsesEmailSubject => false;

		/// <summary>
		/// Split receives this string as a char array, so each of its characters is a separate
		/// delimiter, not one whole-string separator.
		/// </summary>
		public virtual string GetDelimiter()
		{
			return StringTable.GetString457();
		}

		public bool UsesPropertyMap => true;

        public object GetCustomWidget(DataTable sample)
        {
            return null;
        }

        /// <summary>
        /// Must be called before Import, because it opens the reader. It consumes the first line
        /// and returns that line's fields; an empty file gives null.
        /// </summary>
        public string[] GetDataHeaders(string filename)
        {
            sr = new StreamReader(filename);
            return sr.ReadLine()?.Split(GetDelimiter().ToCharArray());
        }

        public void Close()
        {
            if (sr != null)
            {
                sr.Close();
            }
        }

        public void Import(ImportSettings settings, out string[][] data)
        {
            List<string[]> rows = new List<string[]>();

            string row;
            // Reads to the end of the file from where GetDataHeaders stopped, so the header row is
            // not in data. With a comma as delimiter, the line "a,,b" would give three fields, the
            // middle one empty.
            while((row = sr.ReadLine()) != null)
            {
                rows.Add(row.Split(GetDelimiter().ToCharArray()));
            }
            data = rows.ToArray();
        }


		public virtual bool SupportsType(Type dataType) => true;
	}

	[Extension("/Warehouse/Business/Exchange")]
	public class DelimitedTextImporter : IDataImporter, IDataExchanger
	{
		protected System.IO.StreamReader sr;

		public virtual string ExchangeType => Translator.GetString(StringTable.GetString458());

		public virtual string[] FileMasks => [StringTable.GetString217()];

		public virtual string DefaultFileExtension => StringTable.GetString459();

		public virtual bool IsAvailable => true;

		public virtual bool UsesFile => true;

		public virtual bool AllowFileOpen => false;

		public virtual bool UsesEmail => false;

		public virtual bool UsesEmailSubject => false;

		/// <summary>
		/// The TextExchange subclasses override this to change which characters split the fields.
		/// </summary>
		public virtual string GetDelimiter()
		{
			return StringTable.GetString460();
		}

		public bool UsesPropertyMap => true;

        public object GetCustomWidget(DataTable sample)
        {
            return null;
        }

        public string[] GetDataHeaders(string filename)
        {
            sr = new StreamReader(filename);
            return sr.ReadLine()?.Split(GetDelimiter().ToCharArray());
        }

        public void Close()
        {
            if (sr != null)
            {
                sr.Close();
            }
        }

        /// <summary>
        /// Each line after the header becomes one row holding as many fields as the split produced,
        /// so rows can differ in length.
        /// </summary>
        public void Import(ImportSettings settings, out string[][] data)
        {
            List<string[]> rows = new List<string[]>();

            string row;
            while((row = sr.ReadLine()) != null)
            {
                rows.Add(row.Split(GetDelimiter().ToCharArray()));
            }
            data = rows.ToArray();
        }

		public virtual bool SupportsType(Type dataType) => true;
	}
}
