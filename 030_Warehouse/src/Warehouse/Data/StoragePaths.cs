using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ValtaTro.Addins;

namespace Warehouse.Data
{
	/// <summary>
	/// Lists the per-user files of an add-in ("/Warehouse/Data/Paths"), e.g. for backup.
	/// </summary>
	public interface IStoragePaths
	{
		IEnumerable<string> GetAll ();
	}

	/// <summary>
	/// Where the program keeps its files.
	/// </summary>
	public class StoragePaths
	{
		public const string PathsAddinPath = "/Warehouse/Data/Paths";

		private static string userAppDataFolder;

		/// <summary>
		/// Put before the extension of every configuration file ("config3" selects a second set).
		/// </summary>
		public static string ConfigFileSufix = string.Empty;

		/// <summary>The folder of the program's assemblies.</summary>
		public static string AppFolder => AppContext.BaseDirectory;

		/// <summary>The environment variable that names another data folder.</summary>
		public const string DataFolderVariable = "VALTATRO_DATA_FOLDER";

		/// <summary>
		/// The data folder: the one set, else the one the environment variable
		/// <see cref="DataFolderVariable"/> names, else the product's per-user application data folder.
		/// </summary>
		public static string UserAppDataFolder
		{
			get
			{
				string folder = userAppDataFolder ?? Environment.GetEnvironmentVariable (DataFolderVariable) ?? Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData,
					Environment.SpecialFolderOption.Create), DataHelper.ProductName);
				Directory.CreateDirectory (folder);
				return folder;
			}
			set { userAppDataFolder = value; }
		}

		public static string LicenseFolder => Path.Combine (UserAppDataFolder, "License");

		/// <summary>The configuration file of the program.</summary>
		public static string ConfigFile => Path.Combine (UserAppDataFolder, DataHelper.ProductName + ConfigFileSufix + ".exe.config");

		/// <summary>
		/// The program's own files followed by the files every "/Warehouse/Data/Paths" add-in lists.
		/// </summary>
		public IEnumerable<string> GetAll ()
		{
			return new [] { ConfigFile }.Concat (AddinManager.GetExtensionObjects<IStoragePaths> (PathsAddinPath).SelectMany (p => p.GetAll ()));
		}
	}
}
