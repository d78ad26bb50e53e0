/*
 * Declares three delimited-text exporter variants, each registered as an exchange extension, that
 * reuse TextExchanger.Export unchanged. They differ only in the translated ExchangeType shown and
 * the separator returned by GetSeparator, both taken from StringTable. Because Export calls
 * GetSeparator after every field, overriding it is enough to change the delimiter of the whole
 * file.
 */
using App.Text;
using TextExchange;
using Warehouse.Business;

namespace ExchangeVariants
{
    [ValtaTro.Addins.Extension("/Warehouse/Business/Exchange")]
    public class TextExchangeVariantOne : TextExchanger
    {
        public override string ExchangeType
        {
            get { return Translator.GetString(StringTable.GetString594()); }
        }

        public override string GetSeparator()
        {
            return StringTable.GetString245();
        }
    }

    [ValtaTro.Addins.Extension("/Warehouse/Business/Exchange")]
    public class TextExchangeVariantTwo : TextExchanger
    {
        public override string ExchangeType
        {
            get { return Translator.GetString(StringTable.GetString592()); }
        }

        public override string GetSeparator()
        {
            return StringTable.GetString593();
        }
    }

    [ValtaTro.Addins.Extension("/Warehouse/Business/Exchange")]
    public class TextExchangeVariantThree : TextExchanger
    {
        public override string ExchangeType
        {
            get { return Translator.GetString(StringTable.GetString595()); }
        }

        public override string GetSeparator()
        {
            return StringTable.GetString596();
        }
    }
}
