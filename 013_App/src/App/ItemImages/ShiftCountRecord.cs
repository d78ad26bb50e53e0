/*
 * Wraps one ShiftCountSummary as an XmlEntityBase entity, so the count dialog can store and fetch
 * a shift's count through CustomConfig under DEFAULT_CATEGORY_NAME.
 */
using Warehouse.Business.Entities;
using Warehouse.Business.Translates;
using Warehouse.Data;

namespace App.ItemImages
{
    public class ShiftCountRecord : XmlEntityBase<ShiftCountRecord>
    {
        public static string DEFAULT_CATEGORY_NAME = TranslatorKeys.AxisResumeTemporal;

        /// <summary>
        /// Starts with an empty summary, so Resumen is not null on a new record.
        /// </summary>
        public ShiftCountRecord()
        {
            Resumen = new ShiftCountSummary();
        }

        private ShiftCountSummary resumen;
        public ShiftCountSummary Resumen
        {
            get { return resumen; }
            set { resumen = value; }
        }
    }
}
