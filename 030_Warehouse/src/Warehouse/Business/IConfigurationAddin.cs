using System;

namespace Warehouse.Business
{
	/// <summary>
	/// A group of settings of an add-in ("/Warehouse/Business/Config"): its
	/// <see cref="ConfigurationMemberAttribute"/> properties are kept with the program's
	/// configuration, reached through <c>BusinessDomain.AppConfiguration.Addins[type]</c>.
	/// </summary>
	public interface IConfigurationAddin
	{
	}

	/// <summary>
	/// A property kept in the configuration file, with its value as text when none is stored.
	/// </summary>
	[AttributeUsage (AttributeTargets.Property)]
	public class ConfigurationMemberAttribute : Attribute
	{
		public ConfigurationMemberAttribute (string defaultValue)
		{
			DefaultValue = defaultValue;
		}

		public string DefaultValue { get; }
	}
}
