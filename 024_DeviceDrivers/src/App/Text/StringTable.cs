// This part's string table, so far the entries the scale and display drivers call. Its values were written
// from their callers (attribute keys naming the connect parameters the device settings ask for, model names,
// the separator of a hex dump, error texts, a display's words); nothing was decoded.
namespace App.Text
{
	internal static class StringTable
	{
		// Attribute keys: "Use" + a connect parameter asks for it, "Default" + it gives its first value.
		internal static string StringEntry10 () => "UseEncoding";
		internal static string StringEntry11 () => "DefaultEncoding";
		internal static string StringEntry110 () => "DefaultTextCharsPerLine";
		internal static string StringEntry146 () => "UseSerialPort";
		internal static string StringEntry147 () => "DefaultBaudRate";
		internal static string StringEntry148 () => "UseBaudRate";
		internal static string StringEntry154 () => "UseTextCharsPerLine";

		// Device categories and models.
		internal static string StringEntry115 () => "Compatible";
		internal static string StringEntry121 () => "Generic";
		internal static string StringEntry149 () => "Serial scale (text reply)";
		internal static string StringEntry152 () => "Generic BCD";
		internal static string StringEntry153 () => "Serial scale (BCD reply)";
		internal static string StringEntry849 () => "Customer display, 2 lines";
		internal static string StringEntry898 () => "Number display";
		internal static string StringEntry902 () => "Customer display, line prefixes";

		// The scale's hex reply "00-12-50-00" is read as digits: the separator goes, replaced by nothing.
		internal static string StringEntry17 () => "";
		internal static string StringEntry26 () => "-";

		internal static string StringEntry150 () => "The scale does not answer.";
		internal static string StringEntry151 () => "The device did not answer the command.";

		// Shown on a display line given no text.
		internal static string StringEntry850 () => "Welcome";
	}
}
