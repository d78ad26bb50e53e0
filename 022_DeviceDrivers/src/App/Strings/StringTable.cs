// This part's string table. Its values were written from their callers (the drivers' attribute keys,
// which name the connect parameters the device settings ask for, their model names and error text);
// nothing was decoded.
namespace App.Strings
{
	internal static class StringTable
	{
		// Attribute keys: "Use" + a connect parameter asks for it, "Default" + it gives its first value.
		internal static string GetText0 () => "UseSerialPort";
		internal static string GetText1 () => "UseEncoding";
		internal static string GetText2 () => "DefaultEncoding";
		internal static string GetText3 () => "utf-8";
		internal static string GetText4 () => "UseBaudRate";
		internal static string GetText5 () => "DefaultBaudRate";
		internal static string GetText165 () => "UseNetworkAddress";
		internal static string GetText166 () => "UseNetworkPort";
		internal static string GetText167 () => "UseTextCharsPerLine";
		internal static string GetText168 () => "DefaultTextCharsPerLine";

		// Device category and models.
		internal static string GetText169 () => "Generic device";
		internal static string GetText170 () => "Network (TCP) device";
		internal static string GetText172 () => "Serial port device";

		internal static string GetText171 () => "The device could not be connected. Check that it is on and its port settings.";
	}
}
