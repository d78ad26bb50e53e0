/*
 * Carries one receipt's decimal total, its FMID and ECRID strings, and a 64-bit receipt ID and
 * type.
 */
using System;

namespace AxisService.SyncApi
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class ECReceiptSync
    {
		public decimal Total { get; set; }
		public string FMID { get; set; }
		public string ECRID { get; set; }
		public Int64 ReceiptID { get; set; }
		public Int64 ReceiptType { get; set; }
	}
}
