// This part's string table, so far the entries the scale, display and receipt printer drivers call. Its values were written
// from their callers (attribute keys naming the connect parameters the device settings ask for, model names,
// the separator of a hex dump, error texts, a display's words); nothing was decoded.
namespace App.Text
{
	internal static partial class StringTable
	{
		// Attribute keys: "Use" + a connect parameter asks for it, "Default" + it gives its first value.
		internal static string StringEntry10 () => "UseEncoding";
		internal static string StringEntry11 () => "DefaultEncoding";
		internal static string StringEntry110 () => "DefaultTextCharsPerLine";
		internal static string StringEntry146 () => "UseSerialPort";
		internal static string StringEntry147 () => "DefaultBaudRate";
		internal static string StringEntry148 () => "UseBaudRate";
		internal static string StringEntry154 () => "UseTextCharsPerLine";
		internal static string StringEntry0 () => "UseNetworkAddress";
		internal static string StringEntry1 () => "UseNetworkPort";
		internal static string StringEntry223 () => "DefaultNetworkPort";
		internal static string StringEntry224 () => "DefaultNetworkAddress";
		internal static string StringEntry373 () => "UseLinesBeforePaperCut";
		internal static string StringEntry374 () => "DefaultLinesBeforePaperCut";
		internal static string StringEntry375 () => "UseLogo";
		internal static string StringEntry226 () => "UseBeep";
		internal static string StringEntry108 () => "UseHeader";
		internal static string StringEntry114 () => "UseFooter";
		internal static string StringEntry113 () => "UseDetailsText";
		internal static string StringEntry111 () => "DefaultPrinter_LineWidth";
		internal static string StringEntry112 () => "80";

		// The first addresses of the network printers.
		internal static string StringEntry854 () => "192.168.1.100";
		internal static string StringEntry861 () => "192.168.1.87";
		internal static string StringEntry887 () => "192.168.123.100";

		// Device categories and models.
		internal static string StringEntry115 () => "Compatible";
		internal static string StringEntry121 () => "Generic";
		internal static string StringEntry149 () => "Serial scale (text reply)";
		internal static string StringEntry152 () => "Generic BCD";
		internal static string StringEntry153 () => "Serial scale (BCD reply)";
		internal static string StringEntry849 () => "Customer display, 2 lines";
		internal static string StringEntry898 () => "Number display";
		internal static string StringEntry902 () => "Customer display, line prefixes";
		internal static string StringEntry156 () => "ESC/POS compatible";
		internal static string StringEntry227 () => "Receipt printer";
		internal static string StringEntry382 () => "ESC/POS";
		internal static string StringEntry384 () => "Other";
		internal static string StringEntry846 () => "Thermal receipt printer";
		internal static string StringEntry855 () => "Network, 80 mm";
		internal static string StringEntry856 () => "Serial, 80 mm, 115200 baud";
		internal static string StringEntry864 () => "Serial, 80 mm";
		internal static string StringEntry865 () => "Serial, 58 mm";
		internal static string StringEntry870 () => "80 mm, cut by feeding";
		internal static string StringEntry871 () => "80 mm, no cutter";
		internal static string StringEntry872 () => "58 mm, no cutter";
		internal static string StringEntry873 () => "Paper roll, no cutter";
		internal static string StringEntry874 () => "Network printer, 80 mm";
		internal static string StringEntry875 () => "Network, 80 mm, compatible";
		internal static string StringEntry876 () => "Network, other";
		internal static string StringEntry885 () => "Serial, 80 mm, 19200 baud";
		internal static string StringEntry886 () => "Serial, 58 mm, 19200 baud";
		internal static string StringEntry888 () => "Network, 80 mm, port 9100";
		internal static string StringEntry889 () => "Network, 58 mm, port 9100";
		internal static string StringEntry899 () => "Serial, tabbed margin";
		internal static string StringEntry900 () => "Serial, slow";
		internal static string StringEntry901 () => "Serial";

		// The scale's hex reply "00-12-50-00" is read as digits: the separator goes, replaced by nothing.
		internal static string StringEntry17 () => "";
		internal static string StringEntry26 () => "-";

		// ESC/POS: the line end, bold on before a title (ESC E 1; ESC ! 0 after the title ends it),
		// the partial cut (GS V 1) and the stored logo 1 (FS p 1 0).
		internal static string StringEntry206 () => "\n";
		internal static string StringEntry857 () => "\u001bE\u0001";
		internal static string StringEntry858 () => "\u001dV\u0001";
		internal static string StringEntry859 () => "\u001cp\u0001\u0000";

		internal static string StringEntry150 () => "The scale does not answer.";
		internal static string StringEntry151 () => "The device did not answer the command.";

		// Shown on a display line given no text.
		internal static string StringEntry850 () => "Welcome";
	}
}
