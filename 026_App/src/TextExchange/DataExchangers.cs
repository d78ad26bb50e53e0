/*
 * Registers three more delimited text importers. Each differs from DelimitedTextImporter only in
 * its translated display name and its delimiter. GetDelimiter is virtual and the inherited
 * GetDataHeaders and Import call it, so overriding it changes how every line is split, the header
 * included.
 */
namespace TextExchange
{
    using App.Export;
    using App.Text;
    using Warehouse.Business;
    using ValtaTro.Addins;
    using Gtk;
    using Warehouse.Data;
    using System.Data;
    using Warehouse.Component;
    using Window = Gtk.Window;

    [Extension("/Warehouse/Business/Exchange")]
    public class FirstDelimitedImporter : DelimitedTextImporter
    {
        public override string ExchangeType => Translator.GetString(StringTable.GetString592());

        /// <summary>
        /// Each character of the returned string acts as a separate delimiter.
        /// </summary>
        public override string GetDelimiter()
        {
            return StringTable.GetString593();
        }
    }

    [Extension("/Warehouse/Business/Exchange")]
    public class SecondDelimitedImporter : DelimitedTextImporter
    {
        public override string ExchangeType => Translator.GetString(StringTable.GetString594());

        public override string GetDelimiter()
        {
            return StringTable.GetString245();
        }
    }

    [Extension("/Warehouse/Business/Exchange")]
    public class ThirdDelimitedImporter : DelimitedTextImporter
    {
        public override string ExchangeType => Translator.GetString(StringTable.GetString595());
        public override string GetDelimiter()
        {
            return StringTable.GetString596();
        }

    }
}
