/*
 * Defines an exception that carries only a message, passed to the base Exception.
 */
using System;
namespace App.Export
{
	public class ConfigException : Exception
	{
		public ConfigException(string msg)
			: base(msg)
		{
		}
	}
}
