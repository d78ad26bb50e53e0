using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using ValtaTro.Addins;
using Warehouse.Data;

namespace Warehouse.Business
{
	/// <summary>
	/// The program's settings: its own <see cref="ConfigurationMemberAttribute"/> properties and
	/// those of every configuration add-in, kept as text by key ("Name" for its own,
	/// "Type.FullName.Name" for an add-in's). Where they are kept is up to the subclass.
	/// </summary>
	public abstract partial class ConfigurationHolder : INotifyPropertyChanged
	{
		public const string AddinPath = "/Warehouse/Business/Config";
		public const string DefaultErrorLogFileName = "errlog.xml";

		private string errorLogFileName;
		private string dbFile;
		private long lastLoggedUID;
		private string startupPageClass;
		private string feedbackServiceUrl;
		private bool useClasicIntefaceTheme;
		private bool useClassicMenu;
		private bool allowNegativeAvailability;
		private bool itemsManagementUseLots;
		private ItemsManagementType itemsManagementType;
		private bool vatIncluded;
		private bool documentNumbersPerLocation;
		private bool mode24Hours;

		protected ConfigurationHolder ()
		{
			Addins = AddinManager.GetExtensionObjects<IConfigurationAddin> (AddinPath).ToDictionary (a => a.GetType ());
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>The configuration add-ins by type.</summary>
		public Dictionary<Type, IConfigurationAddin> Addins { get; }

		/// <summary>The error log file, in the data folder unless a full path.</summary>
		[ConfigurationMember (DefaultErrorLogFileName)]
		public string ErrorLogFileName { get => errorLogFileName; set => Set (ref errorLogFileName, value); }

		/// <summary>The database file; empty for the product's file in the data folder.</summary>
		[ConfigurationMember ("")]
		public string DbFile { get => dbFile; set => Set (ref dbFile, value); }

		/// <summary>The user who logged in last.</summary>
		[ConfigurationMember ("0")]
		public long LastLoggedUID { get => lastLoggedUID; set => Set (ref lastLoggedUID, value); }

		/// <summary>The class of the page the work book opens at start; empty until a set-up purpose is chosen.</summary>
		[ConfigurationMember ("")]
		public string StartupPageClass { get => startupPageClass; set => Set (ref startupPageClass, value); }

		/// <summary>The SOAP service the Feedback program sends error reports to.</summary>
		[ConfigurationMember ("http://feedback.example:3001/Feedback.Service.asmx")]
		public string FeedbackServiceUrl { get => feedbackServiceUrl; set => Set (ref feedbackServiceUrl, value); }

		/// <summary>The touch screens use the light (classic) palette rather than the dark one.</summary>
		[ConfigurationMember ("False")]
		public bool UseClasicIntefaceTheme { get => useClasicIntefaceTheme; set => Set (ref useClasicIntefaceTheme, value); }

		/// <summary>Pages show their commands as a tool strip of their own (the main window has a menu, no ribbon).</summary>
		[ConfigurationMember ("True")]
		public bool UseClassicMenu { get => useClassicMenu; set => Set (ref useClassicMenu, value); }

		/// <summary>Documents may take more of an item than the location holds.</summary>
		[ConfigurationMember ("True")]
		public bool AllowNegativeAvailability { get => allowNegativeAvailability; set => Set (ref allowNegativeAvailability, value); }

		/// <summary>The stock is kept by lots, which the lines of documents take.</summary>
		[ConfigurationMember ("False")]
		public bool ItemsManagementUseLots { get => itemsManagementUseLots; set => Set (ref itemsManagementUseLots, value); }

		[ConfigurationMember ("AveragePrice")]
		public ItemsManagementType ItemsManagementType { get => itemsManagementType; set => Set (ref itemsManagementType, value); }

		/// <summary>Prices include VAT.</summary>
		[ConfigurationMember ("False")]
		public bool VATIncluded { get => vatIncluded; set => Set (ref vatIncluded, value); }

		/// <summary>Each location numbers its documents on its own.</summary>
		[ConfigurationMember ("False")]
		public bool DocumentNumbersPerLocation { get => documentNumbersPerLocation; set => Set (ref documentNumbersPerLocation, value); }

		/// <summary>Days run from midnight to midnight rather than by work sessions.</summary>
		[ConfigurationMember ("False")]
		public bool Mode24Hours { get => mode24Hours; set => Set (ref mode24Hours, value); }

		private int currencyPrecision;

		/// <summary>The decimals amounts are shown with.</summary>
		[ConfigurationMember ("2")]
		public int CurrencyPrecision { get => currencyPrecision; set => Set (ref currencyPrecision, value); }

		private bool lastChooseMoneyVisible;
		private int documentNumberLength;

		/// <summary>Whether the money counting panel of the cash-book entry was open last time.</summary>
		[ConfigurationMember ("False")]
		public bool LastChooseMoneyVisible { get => lastChooseMoneyVisible; set => Set (ref lastChooseMoneyVisible, value); }

		/// <summary>The digits document numbers are shown with, padded with zeros.</summary>
		[ConfigurationMember ("10")]
		public int DocumentNumberLength { get => documentNumberLength; set => Set (ref documentNumberLength, value); }

		/// <summary>The stored values by key.</summary>
		protected abstract IDictionary<string, string> LoadValues ();

		protected abstract void SaveValues (IDictionary<string, string> values);

		/// <summary>Sets every member to its stored value, or to its default.</summary>
		public void Load ()
		{
			IDictionary<string, string> values = LoadValues ();
			foreach (var (target, property, key, defaultValue) in GetMembers ())
				property.SetValue (target, Parse (values.TryGetValue (key, out string value) ? value : defaultValue, property.PropertyType));
		}

		public void Save ()
		{
			SaveValues (GetMembers ().ToDictionary (m => m.key, m => Format (m.property.GetValue (m.target))));
		}

		/// <summary>Stores the settings, then reads them back from the store when reload is set.</summary>
		public void Save (bool reload)
		{
			Save ();
			if (reload)
				Load ();
		}

		protected void OnPropertyChanged (string propertyName)
		{
			PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (propertyName));
		}

		private void Set<T> (ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals (field, value))
				return;
			field = value;
			OnPropertyChanged (propertyName);
		}

		private IEnumerable<(object target, PropertyInfo property, string key, string defaultValue)> GetMembers ()
		{
			foreach (object target in Addins.Values.Prepend<object> (this)) {
				const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
				foreach (PropertyInfo property in target.GetType ().GetProperties (flags))
					if (property.GetCustomAttribute<ConfigurationMemberAttribute> () is ConfigurationMemberAttribute member && property.CanWrite)
						yield return (target, property, target == this ? property.Name : target.GetType ().FullName + "." + property.Name, member.DefaultValue);
			}
		}

		private static object Parse (string text, Type type)
		{
			if (type == typeof (string))
				return text;
			if (type.IsEnum)
				return Enum.Parse (type, text, true);
			if (string.IsNullOrEmpty (text))
				return Activator.CreateInstance (type);
			return Convert.ChangeType (text, type, CultureInfo.InvariantCulture);
		}

		private static string Format (object value)
		{
			return Convert.ToString (value, CultureInfo.InvariantCulture) ?? string.Empty;
		}
	}
}
