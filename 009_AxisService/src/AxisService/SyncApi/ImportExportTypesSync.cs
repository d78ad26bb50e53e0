/*
 * Defines the data shapes exchanged by the sync API. These are flat records for users, locations,
 * partners, items, currencies and payment types, plus request parameters, a response status, and
 * an XML envelope of operations and cashbook entries. Each ...ListSync class starts with an empty
 * data list, and its load method reads entities from the warehouse business layer and appends one
 * flattened record per entity. Records refer to linked entities by code or name rather than by
 * database id. User and location records can also be written back onto an existing entity, with
 * those codes and names resolved to ids. Enums travel as plain integers and are cast back on the
 * way in.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using App.Text;
using Warehouse.Business.Entities;

namespace AxisService.SyncApi
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ImportExportUserSync
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public int UserLevel { get; set; }
        public int DeletedDb { get; set; }
        public string CardNo { get; set; }
        public string Group { get; set; }
        public string LockedLocation { get; set; }
        public string LockedLocationGroup { get; set; }
        public string DefaultPartner { get; set; }
        public string DefaultCompany { get; set; }
        public bool HideItemsPurchasePrice { get; set; }
        public bool HideItemsAvailability { get; set; }
        public bool AllowZeroPrices { get; set; }

        public ImportExportUserSync()
        {
        }

        /// <summary>
        /// Each linked id above zero is looked up and replaced by the target's code or name. An id
        /// of 0 or less yields an empty string, while a positive id whose lookup returns null
        /// yields null.
        /// </summary>
        public ImportExportUserSync(User it)
        {
            this.Code = it.Code;
            this.Name = it.Name;
            // The stored encrypted value is carried as is, so GetUser writes back exactly what was
            // exported.
            this.Password = it.PasswordEncrypted;
            this.UserLevel = (int)it.UserLevel;
            this.DeletedDb = it.DeletedDb;
            this.CardNo = it.CardNo;
            // The first character of the stored group name is dropped; a null or empty group name
            // becomes an empty string instead.
            this.Group = string.IsNullOrEmpty(it.GroupName) ? string.Empty : it.GroupName.Substring(1);
            this.LockedLocation = it.LockedLocationId > 0 ? Location.GetById(it.LockedLocationId)?.Code : String.Empty;
            this.LockedLocationGroup = it.LockedLocationGroupId > 0 ? LocationsGroup.GetById(it.LockedLocationGroupId)?.Name : String.Empty;
            this.DefaultPartner = it.DefaultPartnerId > 0 ? Partner.GetById(it.DefaultPartnerId)?.Code : String.Empty;
            this.DefaultCompany = it.DefaultCompanyId > 0 ? CompanyRecord.GetById(it.DefaultCompanyId)?.Code : String.Empty;
            this.HideItemsPurchasePrice = it.HideItemsPurchasePrice;
            this.HideItemsAvailability = it.HideItemsAvailability;
            this.AllowZeroPrices = it.AllowZeroPrices;
        }

        /// <summary>
        /// Overwrites fields of the caller's User and returns that same instance, so the caller's
        /// variable and the return value are one object. Fields not assigned here keep their
        /// current values.
        /// </summary>
        public User GetUser(ref User it)
        {
            it.Code = this.Code;
            it.Name = this.Name;
            // Name2 receives the same value as Name, since the record carries only one name.
            it.Name2 = this.Name;
            it.PasswordEncrypted = this.Password;
            // The integer is cast without validation, so a number outside UserAccessLevel's
            // defined values is stored unchanged.
            it.UserLevel = (UserAccessLevel)this.UserLevel;
            it.DeletedDb = this.DeletedDb;
            it.CardNo = this.CardNo;
            // Each reference is resolved by code or name back to an id, and an empty value or one
            // with no match becomes 0. For example, LockedLocation "" gives 0 without a lookup,
            // while a code that no location has gives 0 after the lookup returns null.
            it.LockedLocationId = string.IsNullOrEmpty(LockedLocation) ? 0 : (Location.GetByCode(LockedLocation)?.Id ?? 0);
            it.LockedLocationGroupId = string.IsNullOrEmpty(LockedLocationGroup) ? 0 : (LocationsGroup.GetByName(LockedLocationGroup)?.Id ?? 0);
            it.DefaultPartnerId = string.IsNullOrEmpty(DefaultPartner) ? 0 : (Partner.GetByCode(DefaultPartner)?.Id ?? 0);
            it.DefaultCompanyId = string.IsNullOrEmpty(DefaultCompany) ? 0 : (CompanyRecord.GetByCode(DefaultCompany)?.Id ?? 0);
            it.HideItemsPurchasePrice = this.HideItemsPurchasePrice;
            it.HideItemsAvailability = this.HideItemsAvailability;
            it.AllowZeroPrices = this.AllowZeroPrices;
            return it;
        }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ImportExportUserListSync
    {
        public List<ImportExportUserSync> data { get; set; }
        public string status { get; set; }

        public ImportExportUserListSync()
        {
            this.data = new List<ImportExportUserSync>();
        }

        /// <summary>
        /// Appends rather than replaces, so calling Load twice on one instance lists every user
        /// twice. A single call on a new instance yields one record per user returned by
        /// User.GetAll.
        /// </summary>
        public void Load()
        {
            var DBusers = User.GetAll();
            foreach (var it in DBusers)
            {
                data.Add(new ImportExportUserSync(it));
            }
        }
    }

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class ImportExportLocationsSync
	{
		public string Code { get; set; }
		public string Name { get; set; }
		public int DeletedDb { get; set; }
		public int PriceGroup { get; set; }
		public int Type { get; set; }
		public string CurrencyName { get; set; }
		public string Group { get; set; }

		public ImportExportLocationsSync()
		{
		}

		public ImportExportLocationsSync(Location loc)
		{
			this.Code = loc.Code;
			this.Name = loc.Name;
			this.DeletedDb = loc.DeletedDb;
			this.PriceGroup = (int)loc.PriceGroup;
			this.Type = (int)loc.Type;
			// A currency id with no matching currency gives null here.
			this.CurrencyName = Currency.GetById(loc.CurrencyId)?.Name;
			this.Group = string.IsNullOrEmpty(loc.GroupName) ? string.Empty : loc.GroupName.Substring(1);
		}

		/// <summary>
		/// Like GetUser, this mutates and returns the passed-in Location. Name2 mirrors Name, enum
		/// fields are cast back from integers without range checks, an unmatched currency name
		/// leaves CurrencyId at 0, and fields not assigned keep their values.
		/// </summary>
		public Location GetLocation(ref Location loc)
		{
			loc.Code = this.Code;
			loc.Name = this.Name;
			loc.Name2 = this.Name;
			loc.DeletedDb = this.DeletedDb;
			loc.PriceGroup = (PriceGroup)this.PriceGroup;
			loc.Type = (Warehouse.Data.LocationType)this.Type;
			loc.CurrencyId = Currency.GetByName(CurrencyName)?.Id ?? 0;
			return loc;
		}
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class ImportExportLocationsListSync
	{
		public List<ImportExportLocationsSync> data { get; set; }
		public string status { get; set; }

		public ImportExportLocationsListSync()
		{
			this.data = new List<ImportExportLocationsSync>();
		}

		/// <summary>
		/// Appends in the same way as the user list. Each record is built through the Location
		/// constructor, so each one also triggers a currency lookup.
		/// </summary>
		public void Load()
		{
			var DBlocations = Location.GetAll(null, false);
			foreach (var it in DBlocations)
			{
				data.Add(new ImportExportLocationsSync(it));
			}
		}
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class ImportExportPartnerSync
	{
		public string Code { get; set; }
		public string Name { get; set; }
		public string Address { get; set; }
		public string Phone { get; set; }
		public int PriceGroup { get; set; }
		public string Email { get; set; }
		public string City { get; set; }
		public string BankName { get; set; }
		public string BankCode { get; set; }
		public string Note { get; set; }
		public string Group { get; set; }
		public string CardNumber { get; set; }
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class ImportExportPartnersListSync
	{
		public List<ImportExportPartnerSync> data { get; set; }
		public string status { get; set; }

		public ImportExportPartnersListSync()
		{
			this.data = new List<ImportExportPartnerSync>();
		}

		/// <summary>
		/// Reads partners and builds one record each, dropping the first character of each group
		/// name and passing the price group as an integer. As with the other loaders, repeated
		/// calls append duplicates.
		/// </summary>
		public void LoadPartners()
		{			
			foreach (var it in Partner.GetAll(null))
			{
				data.Add(new ImportExportPartnerSync
				{
					Code = it.Code,
					Name = it.Name,
					Address = it.Address,
					Email = it.Email,
					City = it.City,
					BankName = it.Name,
					BankCode = it.Code,
					Note = it.Note,
					Phone = it.Telephone,					
					Group = it.GroupName.Substring(1),
					PriceGroup = (int)it.PriceGroup,
					CardNumber = it.CardNumber
				});
			}
		}
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class ImportExportItemSync
	{
		public string Code { get; set; }
		public string Name { get; set; }
		public string Name2 { get; set; }
		public string Barcode { get; set; } = string.Empty;
		public string Barcode2 { get; set; } = string.Empty;
		public string Barcode3 { get; set; } = string.Empty;
		public string Description { get; set; }
		/// <summary>
		/// As LoadItems maps them, Price is the retail price and PriceWP the wholesale price,
		/// followed by eight price-group prices.
		/// </summary>
		public double Price { get; set; }
		public double PriceWP { get; set; }
		public double Price1 { get; set; }
		public double Price2 { get; set; }
		public double Price3 { get; set; }
		public double Price4 { get; set; }
		public double Price5 { get; set; }
		public double Price6 { get; set; }
		public double Price7 { get; set; }
		public double Price8 { get; set; }
		public double Cost { get; set; }
		public string Unit { get; set; } = string.Empty;
		public string Category { get; set; }
		public string Currency { get; set; }
		public string Catalog1 { get; set; } = string.Empty;
		public string Catalog2 { get; set; } = string.Empty;
		public string Catalog3 { get; set; } = string.Empty;
		public string Parent { get; set; }
		public double? Ratio { get; set; }
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class ImportExportItemListSync
	{
		public List<ImportExportItemSync> data { get; set; }
		public string status { get; set; }

		public ImportExportItemListSync()
		{
			this.data = new List<ImportExportItemSync>();
		}

		/// <summary>
		/// Builds one record per item returned by Item.GetAll. Category drops the first character
		/// of the group name, and Currency is the default currency's name for every item. Repeated
		/// calls append duplicates.
		/// </summary>
		public void LoadItems()
		{			
			foreach (var it in Item.GetAll(null, false, false, true, true))
			{
				data.Add(new ImportExportItemSync
				{
					Code = it.Code,
					Name = it.Name,
					Name2 = it.Name2,
					Barcode = it.BarCode,
					Barcode2 = it.BarCode2,
					Barcode3 = it.BarCode3,
					Description = it.Description,
					Price = it.RetailPrice,
					PriceWP = it.WholesalePrice,
					Price1 = it.PriceGroup1,
					Price2 = it.PriceGroup2,
					Price3 = it.PriceGroup3,
					Price4 = it.PriceGroup4,
					Price5 = it.PriceGroup5,
					Price6 = it.PriceGroup6,
					Price7 = it.PriceGroup7,
					Price8 = it.PriceGroup8,
					Cost = it.Cost,
					Unit = it.MUnit,
					Category = it.GroupName.Substring(1),
					Currency = Warehouse.Business.Entities.Currency.Default.Name,
					Catalog1 = it.Catalog,
					Catalog2 = it.Catalog2,
					Catalog3 = it.Catalog3
				});
			}
		}
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class ImportExportCurrencySync
	{
		public string Code { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public double ExchangeRate { get; set; }
		public double ExchangeRateOut { get; set; }
		public string Symbol { get; set; }
		public string SymbolFormat { get; set; }
		public string UnitName { get; set; }
		public string MinorUnitName { get; set; }
		public string BankNotesAndCoins { get; set; }
		public int MinorUnitDigits { get; set; }
		public int Options { get; set; }
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class ImportExportCurrencyListSync
	{
		public List<ImportExportCurrencySync> data { get; set; }
		public string status { get; set; }

		public ImportExportCurrencyListSync()
		{
			this.data = new List<ImportExportCurrencySync>();
		}

		/// <summary>
		/// Copies each currency returned by the business layer into one record, appended to data.
		/// </summary>
		public void LoadCurrencies()
		{
			var DBitems = Warehouse.Business.Entities.Currency.GetAll();
			foreach (var it in DBitems)
			{
				data.Add(new ImportExportCurrencySync
				{					
					Name = it.Name,
					Description = it.Description,
					ExchangeRate = it.ExchangeRate,
					ExchangeRateOut = it.ExchangeRateOut,
					Symbol = it.Symbol,
					SymbolFormat = it.SymbolFormat,
					UnitName = it.UnitName,
					MinorUnitName = it.MinorUnitName,
					BankNotesAndCoins = it.BankNotesAndCoins,
					MinorUnitDigits = it.MinorUnitDigits,
					Options = (int)it.Options
				});
			}
		}
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class ImportExportPaymentsTypesSync
	{
		public string Name { get; set; }
		public int PaymentMethod { get; set; }
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class ImportExportPaymentsTypesListSync
	{
		public List<ImportExportPaymentsTypesSync> data { get; set; }
		public string status { get; set; }

		public ImportExportPaymentsTypesListSync()
		{
			this.data = new List<ImportExportPaymentsTypesSync>();
		}

		/// <summary>
		/// One record per payment type, with PaymentMethod taken from the type's BaseType.
		/// </summary>
		public void LoadPaymentsTypes()
		{			
			foreach (var it in PaymentType.GetAll())
			{
				data.Add(new ImportExportPaymentsTypesSync
				{
					Name = it.Name,
					PaymentMethod = (int)it.BaseType
				});
			}
		}
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class CheckTicketsRequestSync
	{
		public string objectCode { get; set; }
		public List<long> ticketNumbers { get; set; }
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class OperationsReportParamsSync
	{
		public DateTimeOffset startDate { get; set; }
		public DateTimeOffset endDate { get; set; }
		public long idOperationFrom { get; set; }
		public long idPaymentFrom { get; set; }
		public long idCashbookFrom { get; set; }
		public string objectCode { get; set; }
		public string opertypes { get; set; }
		public List<long> acctsToResend { get; set; }
		public bool cobrosSueltos { get; set; }

		/// <summary>
		/// Sets defaults that stay in place for anything not assigned afterwards. Strings and the
		/// list start empty rather than null, the dates start at MinValue, and the three starting
		/// ids start at -1; cobrosSueltos keeps its default of false.
		/// </summary>
		public OperationsReportParamsSync()
		{
			this.objectCode = string.Empty;
			this.opertypes = string.Empty;
			this.acctsToResend = new List<long>();
			this.startDate = DateTimeOffset.MinValue;
			this.endDate = DateTimeOffset.MinValue;
			this.idOperationFrom = -1;
			this.idCashbookFrom = -1;
			this.idPaymentFrom = -1;
		}
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class CloseOperationsParamsSync
	{
		public DateTime date { get; set; }
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class SyncResponse
	{
		public string Status { get; set; }
		public string Message { get; set; }

		/// <summary>
		/// True when Status matches the text from StringTable.CachedText117, compared ordinally and
		/// ignoring case, so any capitalisation of that text counts.
		/// </summary>
		public bool IsError()
		{
			return string.Equals(this.Status, StringTable.CachedText117(), StringComparison.OrdinalIgnoreCase);
		}
	}

    /// <summary>
    /// XmlRoot names the serialized document element Root instead of the class name.
    /// </summary>
    [XmlRoot("Root")]
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class RootOperationsSync
    {
        /// <summary>
        /// SyncId and the three Last...Id values are written as plain child elements of Root
        /// alongside the lists.
        /// </summary>
        public string SyncId { get; set; }
        public long LastOperationsId { get; set; }
        public long LastPaymentId { get; set; }
        public long LastCashbookId { get; set; }
        /// <summary>
        /// XmlElement without a wrapper puts each operation directly under Root as a repeated
        /// Operations element; CashbookSyncs is shaped the same way. Both lists start empty, so
        /// serializing a new instance never meets null.
        /// </summary>
        [XmlElement("Operations")]
        public List<OperationSync> Operations { get; set; } = new List<OperationSync>();
        [XmlElement("CashbookSyncs")]
        public List<CashbookSync> CashbookSyncs { get; set; } = new List<CashbookSync>();
    }

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class OperationSync
    {
        public long Acct { get; set; }
        public DateTime Date { get; set; }
        public DateTime DateIssued { get; set; }
        public long OperType { get; set; }
        public long ObjectId { get; set; }
        public string ObjectCode { get; set; }
        /// <summary>
        /// Defaults to an empty string, so the element is still written even when no transfer
        /// target is set.
        /// </summary>
        public string TransferObjectCode { get; set; } = string.Empty;
        public string PartnerCode { get; set; }
        public string UserCode { get; set; }
        public double AmountTotal { get; set; }
        public double AmountTotalIn { get; set; }
        public string Note { get; set; }
        public string InvoiceNumber { get; set; }
        public DateTime InvoiceDate { get; set; }
        /// <summary>
        /// XmlArray and XmlArrayItem wrap the lines in one Items element holding one Item element
        /// per entry, unlike the unwrapped lists on Root. Payments is shaped the same way.
        /// </summary>
        [XmlArray("Items")]
        [XmlArrayItem("Item")]
        public List<ItemDetailSync> Items{ get; set; } = new List<ItemDetailSync>();
        [XmlArray("Payments")]
        [XmlArrayItem("Payment")]
        public List<PaymentSync> Payments { get; set; } = new List<PaymentSync>();
    }

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class CashbookSync
    {
        public long ID { get; set; }
        public DateTime Date { get; set; }
        public DateTime UserRealTime { get; set; }
        public string Description { get; set; }
        public int OperType { get; set; }
        public int Type { get; set; }
        public int Sign { get; set; }
        public double Profit { get; set; }
        public string UserCode { get; set; }
        public string PartnerCode { get; set; }
        public string ObjectCode { get; set; }
        public string SubTypeName { get; set; }
    }
}
