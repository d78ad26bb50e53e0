/*
 * Maps XML documents onto plain classes through XmlSerializer attributes, covering user, company,
 * operation, object, item, item group, partner, payment type and currency records, plus the list
 * and Root wrappers that hold them and an uppercase ROOT status reply. The types hold no logic or
 * shared state, and none calls another. Nesting works through property attributes: when a class
 * sits inside another, the property's XmlElement name takes the place of the nested class's
 * XmlRoot name. Three wrappers share the Root element name, and two pairs share Item and Items, so
 * callers must build the serializer for the type they expect. Numeric and boolean properties need
 * text that parses, while string properties take any text unchanged.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace BiometricDevices.Views {
    /// <summary>
    /// The CurrentUser root name is used only when this class is serialized on its own. Inside
    /// CurrentUserDocument the element is named AxisCloudUserCurrent, and inside UserList each
    /// entry is named User. Most fields are strings, so flags and dates arrive as raw text and
    /// callers parse them themselves.
    /// </summary>
    [XmlRoot(ElementName = "CurrentUser")]

    public class CurrentUserInfo {



        /// <summary>
        /// Element names are case-sensitive. This property reads lowercase id, while CompanyId
        /// below is capitalised, so a document must use each spelling exactly or the value stays at
        /// 0.
        /// </summary>
        [XmlElement(ElementName = "id")]

        public long Id { get; set; }



        [XmlElement(ElementName = "CompanyId")]

        public long CompanyId { get; set; }



        [XmlElement(ElementName = "pass")]

        public string Pass { get; set; }



        [XmlElement(ElementName = "name")]

        public string Name { get; set; }



        [XmlElement(ElementName = "email")]

        public string Email { get; set; }



        [XmlElement(ElementName = "phone")]

        public string Phone { get; set; }



        /// <summary>
        /// Kept as text, so a count such as 25 arrives as the string "25" and must be parsed before
        /// any arithmetic.
        /// </summary>
        [XmlElement(ElementName = "rowsCount")]

        public string RowsCount { get; set; }



        /// <summary>
        /// An absent groupId element leaves 0. An empty groupId element cannot be parsed as long
        /// and fails deserialization of the whole document.
        /// </summary>
        [XmlElement(ElementName = "groupId")]

        public long GroupId { get; set; }



        /// <summary>
        /// Stored as text rather than bool, so any token the sender uses, for example 1 or true,
        /// passes through unchanged.
        /// </summary>
        [XmlElement(ElementName = "active")]

        public string Active { get; set; }



        /// <summary>
        /// Dates and times in this class stay as unparsed strings, and no format is enforced here.
        /// </summary>
        [XmlElement(ElementName = "dateCreated")]

        public string DateCreated { get; set; }



        [XmlElement(ElementName = "dateUpdated")]

        public string DateUpdated { get; set; }



        [XmlElement(ElementName = "valLink")]

        public string ValLink { get; set; }



        [XmlElement(ElementName = "isValid")]

        public string IsValid { get; set; }



        [XmlElement(ElementName = "expireDate")]

        public string ExpireDate { get; set; }



        [XmlElement(ElementName = "expireTime")]

        public string ExpireTime { get; set; }



        [XmlElement(ElementName = "table")]

        public string Table { get; set; }



        [XmlElement(ElementName = "sessTable")]

        public string SessTable { get; set; }



        [XmlElement(ElementName = "historyTable")]

        public string HistoryTable { get; set; }



        [XmlElement(ElementName = "isLogged")]

        public string IsLogged { get; set; }



        [XmlElement(ElementName = "lastLogin")]

        public string LastLogin { get; set; }



        [XmlElement(ElementName = "newPass")]

        public string NewPass { get; set; }



        [XmlElement(ElementName = "errors")]

        public string Errors { get; set; }



        [XmlElement(ElementName = "UserGroupTable")]

        public string UserGroupTable { get; set; }



        [XmlElement(ElementName = "classLabel")]

        public string ClassLabel { get; set; }



        [XmlElement(ElementName = "lastLoginDate")]

        public string LastLoginDate { get; set; }



        [XmlElement(ElementName = "Code")]

        public string Code { get; set; }



        [XmlElement(ElementName = "CardNumber")]

        public string CardNumber { get; set; }



        /// <summary>
        /// PartnerId and ObjectId follow the same rule as GroupId: an absent element gives 0, but
        /// non-numeric text fails the whole read.
        /// </summary>
        [XmlElement(ElementName = "PartnerId")]

        public long PartnerId { get; set; }



        [XmlElement(ElementName = "ObjectId")]

        public long ObjectId { get; set; }



        [XmlElement(ElementName = "form_id")]

        public string Form_id { get; set; }



        /// <summary>
        /// The property name differs from the element name: GroupLevel is read from and written to
        /// UserLevel. Renaming the property leaves the XML unchanged, but changing ElementName
        /// stops existing documents from matching.
        /// </summary>
        [XmlElement(ElementName = "UserLevel")]

        public long GroupLevel { get; set; }



        [XmlElement(ElementName = "GroupName")]

        public string GroupName { get; set; }

        [XmlElement(ElementName = "Restrictions")]

        public string Restrictions { get; set; }

    }







    /// <summary>
    /// XmlElement on a List flattens it, so each CurrentUserInfo becomes a direct User child of
    /// Users with no extra wrapper. For example, Users holding two User children with id 5 and id 7
    /// yields a two-entry list with Id 5 and 7.
    /// </summary>
    [XmlRoot(ElementName = "Users")]

    public class UserList {

        [XmlElement(ElementName = "User")]

        public List<CurrentUserInfo> User { get; set; }

    }



    /// <summary>
    /// Shares the Root element name with CompanyDocument and OperationDocument, so the root alone
    /// does not tell the three apart. If a company document is read with this type's serializer, it
    /// passes the root check, its unmatched children are ignored, and AxisCloudUserCurrent is left
    /// null.
    /// </summary>
    [XmlRoot(ElementName = "Root")]

    public class CurrentUserDocument {

        [XmlElement(ElementName = "AxisCloudUserCurrent")]

        public CurrentUserInfo AxisCloudUserCurrent { get; set; }

    }



    /// <summary>
    /// Inside CompanyDocument this class is read from the Company child of Root. The Company root
    /// name here matters only when the class is serialized alone.
    /// </summary>
    [XmlRoot(ElementName = "Company")]

    public class CompanyInfo {

        [XmlElement(ElementName = "moduleName")]

        public string ModuleName { get; set; }



        [XmlElement(ElementName = "errors")]

        public string Errors { get; set; }



        [XmlElement(ElementName = "img_path")]

        public string Img_path { get; set; }



        [XmlElement(ElementName = "img_max_h")]

        public string Img_max_h { get; set; }



        [XmlElement(ElementName = "img_max_w")]

        public string Img_max_w { get; set; }



        [XmlElement(ElementName = "LogoImg")]

        public string LogoImg { get; set; }



        /// <summary>
        /// The identifier uses lowercase id, while the surrounding elements are capitalised, so
        /// senders must match each spelling exactly.
        /// </summary>
        [XmlElement(ElementName = "id")]

        public long Id { get; set; }



        [XmlElement(ElementName = "CompanyName")]

        public string CompanyName { get; set; }



        [XmlElement(ElementName = "City")]

        public string City { get; set; }



        [XmlElement(ElementName = "CountryId")]

        public string CountryId { get; set; }



        [XmlElement(ElementName = "Address")]

        public string Address { get; set; }



        [XmlElement(ElementName = "ContactPerson")]

        public string ContactPerson { get; set; }



        [XmlElement(ElementName = "Inn")]

        public string Inn { get; set; }



        [XmlElement(ElementName = "TaxNo")]

        public string TaxNo { get; set; }



        [XmlElement(ElementName = "eMail")]

        public string EMail { get; set; }



        [XmlElement(ElementName = "Phone")]

        public string Phone { get; set; }



        [XmlElement(ElementName = "OwnerId")]

        public string OwnerId { get; set; }



        [XmlElement(ElementName = "refCodeId")]

        public string RefCodeId { get; set; }



        [XmlElement(ElementName = "DateCreated")]

        public string DateCreated { get; set; }



        [XmlElement(ElementName = "DateUpdated")]

        public string DateUpdated { get; set; }



        [XmlElement(ElementName = "LastModifyUserId")]

        public string LastModifyUserId { get; set; }



        [XmlElement(ElementName = "ChiefAccountant")]

        public string ChiefAccountant { get; set; }



        [XmlElement(ElementName = "Chief")]

        public string Chief { get; set; }



        [XmlElement(ElementName = "IndividualEntrepreneur")]

        public string IndividualEntrepreneur { get; set; }



        [XmlElement(ElementName = "LicenseNo")]

        public string LicenseNo { get; set; }



        [XmlElement(ElementName = "form_id")]

        public string Form_id { get; set; }



        [XmlElement(ElementName = "Logo")]

        public string Logo { get; set; }



        [XmlElement(ElementName = "CryptDatabase")]

        public string CryptDatabase { get; set; }



        [XmlElement(ElementName = "refCode")]

        public string RefCode { get; set; }



        [XmlElement(ElementName = "PaymentToDate")]

        public string PaymentToDate { get; set; }



        [XmlElement(ElementName = "ValidUsers")]

        public string ValidUsers { get; set; }



        [XmlElement(ElementName = "CurrentUsers")]

        public string CurrentUsers { get; set; }



        [XmlElement(ElementName = "IsVatRegistred")]

        public string IsVatRegistred { get; set; }



        /// <summary>
        /// Unlike most company fields, these three are int and need whole-number text. A value such
        /// as 2.5, or an empty element, fails the whole deserialization.
        /// </summary>
        [XmlElement(ElementName = "PricePercision")]

        public int PricePercision { get; set; }



        [XmlElement(ElementName = "QntPercision")]

        public int QntPercision { get; set; }



        [XmlElement(ElementName = "PricesWithVat")]

        public int PricesWithVat { get; set; }



        [XmlElement(ElementName = "AutoProduction")]

        public string AutoProduction { get; set; }



        [XmlElement(ElementName = "AllowNegativeQnt")]

        public string AllowNegativeQnt { get; set; }



        [XmlElement(ElementName = "CurrencyCode")]

        public string CurrencyCode { get; set; }



        /// <summary>
        /// HeaderCode18 maps to the element H18. The property name does not affect the XML.
        /// </summary>
        [XmlElement(ElementName = "H18")]

        public string HeaderCode18 { get; set; }

    }



    /// <summary>
    /// Wraps a single CompanyInfo as Root containing Company. If the Company child is missing, the
    /// property stays null.
    /// </summary>
    [XmlRoot(ElementName = "Root")]

    public class CompanyDocument {

        [XmlElement(ElementName = "Company")]

        public CompanyInfo Company { get; set; }

    }





    /// <summary>
    /// Amount is double and is read in invariant format, so 12.50 parses while 12,50 fails the
    /// document.
    /// </summary>
    [XmlRoot(ElementName = "Payment")]

    public class PaymentLine {

        [XmlElement(ElementName = "PaymentId")]

        public long PaymentId { get; set; }



        [XmlElement(ElementName = "Amount")]

        public double Amount { get; set; }

    }



    /// <summary>
    /// Flattened the same way as UserList, so each PaymentLine is a Payment child of Payments.
    /// Inside OperationInfo the wrapper name comes from that property's attribute, which is also
    /// Payments.
    /// </summary>
    [XmlRoot(ElementName = "Payments")]

    public class PaymentList {

        [XmlElement(ElementName = "Payment")]

        public List<PaymentLine> Payment { get; set; }

    }



    /// <summary>
    /// Shares the Item root name with ItemInfo. The two are separate types, so which one a fragment
    /// maps to depends only on the serializer or the parent property used.
    /// </summary>
    [XmlRoot(ElementName = "Item")]

    public class OperationLine {

        [XmlElement(ElementName = "ItemId")]

        public long ItemId { get; set; }



        /// <summary>
        /// Quantity is read from and written to the element Qtty.
        /// </summary>
        [XmlElement(ElementName = "Qtty")]

        public double Quantity { get; set; }



        [XmlElement(ElementName = "Discount")]

        public double Discount { get; set; }



        [XmlElement(ElementName = "Price")]

        public double Price { get; set; }



        /// <summary>
        /// RowSum is carried as its own value and is not computed here from Quantity, Price and
        /// Discount, so the sender's figure is kept as sent.
        /// </summary>
        [XmlElement(ElementName = "RowSum")]

        public double RowSum { get; set; }



        [XmlElement(ElementName = "Note")]

        public string Note { get; set; }

    }



    /// <summary>
    /// Gives the shape Items holding repeated Item children. The root name Items here is used only
    /// when this list is serialized alone.
    /// </summary>
    [XmlRoot(ElementName = "Items")]

    public class OperationLineList {

        [XmlElement(ElementName = "Item")]

        public List<OperationLine> Item { get; set; }

    }



    /// <summary>
    /// Every receipt field, Total included, is a string, so totals pass through as text without
    /// numeric parsing.
    /// </summary>
    [XmlRoot(ElementName = "ECReceipt")]

    public class ElectronicReceipt {

        [XmlElement(ElementName = "Total")]

        public string Total { get; set; }



        [XmlElement(ElementName = "FMID")]

        public string FMID { get; set; }



        [XmlElement(ElementName = "ECRID")]

        public string ECRID { get; set; }



        [XmlElement(ElementName = "ReceiptID")]

        public string ReceiptID { get; set; }



        [XmlElement(ElementName = "ReceiptType")]

        public string ReceiptType { get; set; }

    }



    /// <summary>
    /// Combines header values with three nested parts. Items holds OperationLineList, Payments
    /// holds PaymentList and ECReceipt holds ElectronicReceipt, each named by the property
    /// attribute rather than by the nested class's root. A full shape is Operation containing Items
    /// with Item children, Payments with Payment children, and ECReceipt. Any nested part that is
    /// absent stays null.
    /// </summary>
    [XmlRoot(ElementName = "Operation")]

    public class OperationInfo {

        [XmlElement(ElementName = "id")]

        public long Id { get; set; }



        [XmlElement(ElementName = "CompanyId")]

        public long CompanyId { get; set; }



        [XmlElement(ElementName = "DateIssued")]

        public string DateIssued { get; set; }



        [XmlElement(ElementName = "OperType")]

        public string OperType { get; set; }



        [XmlElement(ElementName = "OperationFileName")]

        public string OperationFileName { get; set; }



        [XmlElement(ElementName = "ObjectId")]

        public long ObjectId { get; set; }



        [XmlElement(ElementName = "PartnerId")]

        public long PartnerId { get; set; }



        [XmlElement(ElementName = "UserId")]

        public long UserId { get; set; }



        /// <summary>
        /// Amount must be numeric text, while AmountVat and the VAT flags below are plain strings
        /// taken as sent.
        /// </summary>
        [XmlElement(ElementName = "Amount")]

        public double Amount { get; set; }



        [XmlElement(ElementName = "AmountVat")]

        public string AmountVat { get; set; }



        [XmlElement(ElementName = "PricesWithVat")]

        public string PricesWithVat { get; set; }



        [XmlElement(ElementName = "NullVat")]

        public string NullVat { get; set; }



        [XmlElement(ElementName = "IsVat")]

        public string IsVat { get; set; }



        [XmlElement(ElementName = "PaymentTypeId")]

        public long PaymentTypeId { get; set; }



        [XmlElement(ElementName = "Items")]

        public OperationLineList Items { get; set; }



        /// <summary>
        /// The property is named PaymentList but maps to the Payments element.
        /// </summary>
        [XmlElement(ElementName = "Payments")]

        public PaymentList PaymentList { get; set; }



        [XmlElement(ElementName = "ECReceipt")]

        public ElectronicReceipt ECReceipt { get; set; }

    }



    /// <summary>
    /// Top-level shape is Root containing Operation. If the Operation child is missing, the
    /// property stays null.
    /// </summary>
    [XmlRoot(ElementName = "Root")]

    public class OperationDocument {

        [XmlElement(ElementName = "Operation")]

        public OperationInfo Operation { get; set; }

    }



    [XmlRoot(ElementName = "Object")]

    public class ObjectInfo {

        [XmlElement(ElementName = "CompanyId")]

        public long CompanyId { get; set; }



        [XmlElement(ElementName = "id")]

        public long Id { get; set; }



        [XmlElement(ElementName = "Code")]

        public string Code { get; set; }



        [XmlElement(ElementName = "Name")]

        public string Name { get; set; }



        [XmlElement(ElementName = "Address")]

        public string Address { get; set; }



        /// <summary>
        /// PriceGroup and Type are int and must parse as whole numbers.
        /// </summary>
        [XmlElement(ElementName = "PriceGroup")]

        public int PriceGroup { get; set; }



        /// <summary>
        /// Deleted is text here, whereas ItemInfo.Deleted is an int, so the same element name
        /// follows different parsing rules in the two classes.
        /// </summary>
        [XmlElement(ElementName = "Deleted")]

        public string Deleted { get; set; }



        [XmlElement(ElementName = "Type")]

        public int Type { get; set; }

    }



    /// <summary>
    /// Flattened list: each ObjectInfo is a direct Object child of Objects.
    /// </summary>
    [XmlRoot(ElementName = "Objects")]

    public class ObjectList {

        [XmlElement(ElementName = "Object")]

        public List<ObjectInfo> Object { get; set; }

    }



    [XmlRoot(ElementName = "ItemCode")]

    public class ItemCodeInfo {

        [XmlElement(ElementName = "Code")]

        public string Code { get; set; }



        [XmlElement(ElementName = "IsPrimary")]

        public string IsPrimary { get; set; }



        [XmlElement(ElementName = "CodeType")]

        public string CodeType { get; set; }



        /// <summary>
        /// Ratio is int, so it needs whole-number text. An absent Ratio element leaves 0.
        /// </summary>
        [XmlElement(ElementName = "Ratio")]

        public int Ratio { get; set; }



        [XmlElement(ElementName = "MeasureID")]

        public string MeasureID { get; set; }



        [XmlElement(ElementName = "MeasureName")]

        public string MeasureName { get; set; }



        [XmlElement(ElementName = "Barcode1")]

        public string Barcode1 { get; set; }



        [XmlElement(ElementName = "Barcode2")]

        public string Barcode2 { get; set; }



        [XmlElement(ElementName = "Barcode3")]

        public string Barcode3 { get; set; }

    }



    [XmlRoot(ElementName = "Codes")]

    public class ItemCodeList {

        [XmlElement(ElementName = "ItemCode")]

        public List<ItemCodeInfo> ItemCode { get; set; }

    }



    /// <summary>
    /// Like OperationLine, this class uses the Item root name, but it maps to a different element
    /// set. The ten PriceOut values are separate elements with no collection behind them; each is
    /// read on its own, and a missing one stays 0.
    /// </summary>
    [XmlRoot(ElementName = "Item")]

    public class ItemInfo {

        [XmlElement(ElementName = "id")]

        public long Id { get; set; }



        [XmlElement(ElementName = "Name")]

        public string Name { get; set; }



        [XmlElement(ElementName = "TaxGroup")]

        public long TaxGroup { get; set; }



        [XmlElement(ElementName = "Deleted")]

        public int Deleted { get; set; }



        /// <summary>
        /// TaxValue and the prices are double and are parsed in invariant format, so the decimal
        /// separator must be a dot.
        /// </summary>
        [XmlElement(ElementName = "TaxValue")]

        public double TaxValue { get; set; }



        [XmlElement(ElementName = "PriceIn")]

        public double PriceIn { get; set; }



        [XmlElement(ElementName = "PriceOut1")]

        public double PriceOut1 { get; set; }



        [XmlElement(ElementName = "PriceOut2")]

        public double PriceOut2 { get; set; }



        [XmlElement(ElementName = "PriceOut3")]

        public double PriceOut3 { get; set; }



        [XmlElement(ElementName = "PriceOut4")]

        public double PriceOut4 { get; set; }



        [XmlElement(ElementName = "PriceOut5")]

        public double PriceOut5 { get; set; }



        [XmlElement(ElementName = "PriceOut6")]

        public double PriceOut6 { get; set; }



        [XmlElement(ElementName = "PriceOut7")]

        public double PriceOut7 { get; set; }



        [XmlElement(ElementName = "PriceOut8")]

        public double PriceOut8 { get; set; }



        [XmlElement(ElementName = "PriceOut9")]

        public double PriceOut9 { get; set; }



        [XmlElement(ElementName = "PriceOut10")]

        public double PriceOut10 { get; set; }



        [XmlElement(ElementName = "GroupPath")]

        public string GroupPath { get; set; }



        [XmlElement(ElementName = "Description")]

        public string Description { get; set; }



        [XmlElement(ElementName = "Photo")]

        public string Photo { get; set; }



        /// <summary>
        /// Codes maps to ItemCodeList, which gives Codes holding repeated ItemCode children. The
        /// property name AxisCloudItemCodesList plays no part in the XML.
        /// </summary>
        [XmlElement(ElementName = "Codes")]

        public ItemCodeList AxisCloudItemCodesList { get; set; }



        [XmlElement(ElementName = "Catalogs")]

        public string Catalogs { get; set; }



        /// <summary>
        /// bool is read by xsd:boolean rules, so true, false, 1 and 0 are accepted, while other
        /// text such as yes fails the document.
        /// </summary>
        [XmlElement(ElementName = "IsAutomaticProduction")]

        public bool IsAutomaticProduction { get; set; }

    }



    /// <summary>
    /// Flattened list: each ItemInfo is a direct Item child of Items, the same shape
    /// OperationLineList uses for a different class.
    /// </summary>
    [XmlRoot(ElementName = "Items")]

    public class ItemList {

        [XmlElement(ElementName = "Item")]

        public List<ItemInfo> Item { get; set; }

    }



    [XmlRoot(ElementName = "ItemGroup")]

    public class ItemGroupInfo {

        [XmlElement(ElementName = "CompanyId")]

        public long CompanyId { get; set; }



        [XmlElement(ElementName = "id")]

        public long Id { get; set; }



        /// <summary>
        /// Path is kept as an unparsed string, and no structure is checked here.
        /// </summary>
        [XmlElement(ElementName = "Path")]

        public string Path { get; set; }



        [XmlElement(ElementName = "Name")]

        public string Name { get; set; }

    }



    [XmlRoot(ElementName = "ItemGroups")]

    public class ItemGroupList {

        /// <summary>
        /// Flattened list: each ItemGroupInfo is a direct ItemGroup child of ItemGroups.
        /// </summary>
        [XmlElement(ElementName = "ItemGroup")]

        public List<ItemGroupInfo> ItemGroup { get; set; }

    }



    [XmlRoot(ElementName = "Partner")]

    public class PartnerInfo {

        [XmlElement(ElementName = "CompanyId")]

        public long CompanyId { get; set; }



        [XmlElement(ElementName = "id")]

        public long Id { get; set; }



        [XmlElement(ElementName = "Code")]

        public string Code { get; set; }



        [XmlElement(ElementName = "Company")]

        public string Company { get; set; }



        /// <summary>
        /// ResponsiblePerson is read from and written to the element MOL.
        /// </summary>
        [XmlElement(ElementName = "MOL")]

        public string ResponsiblePerson { get; set; }



        [XmlElement(ElementName = "City")]

        public string City { get; set; }



        [XmlElement(ElementName = "Address")]

        public string Address { get; set; }



        [XmlElement(ElementName = "Phone")]

        public string Phone { get; set; }



        [XmlElement(ElementName = "eMail")]

        public string EMail { get; set; }



        [XmlElement(ElementName = "TaxNo")]

        public string TaxNo { get; set; }



        [XmlElement(ElementName = "Bulstat")]

        public string Bulstat { get; set; }



        [XmlElement(ElementName = "PriceGroup")]

        public int PriceGroup { get; set; }



        [XmlElement(ElementName = "CardNumber")]

        public string CardNumber { get; set; }



        /// <summary>
        /// Discount here is text, whereas OperationLine.Discount is double. This class does not
        /// convert between the two.
        /// </summary>
        [XmlElement(ElementName = "Discount")]

        public string Discount { get; set; }



        [XmlElement(ElementName = "Type")]

        public int Type { get; set; }



        [XmlElement(ElementName = "Deleted")]

        public string Deleted { get; set; }

    }



    [XmlRoot(ElementName = "Partners")]

    public class PartnerList {

        /// <summary>
        /// Flattened list: each PartnerInfo is a direct Partner child of Partners.
        /// </summary>
        [XmlElement(ElementName = "Partner")]

        public List<PartnerInfo> Partner { get; set; }

    }



    [XmlRoot(ElementName = "PaymentType")]

    public class PaymentTypeInfo {

        [XmlElement(ElementName = "CompanyId")]

        public long CompanyId { get; set; }



        [XmlElement(ElementName = "id")]

        public long Id { get; set; }



        [XmlElement(ElementName = "Name")]

        public string Name { get; set; }



        /// <summary>
        /// PaymentMethod and FiscalMode are int, so both need whole-number text or the read fails.
        /// </summary>
        [XmlElement(ElementName = "PaymentMethod")]

        public int PaymentMethod { get; set; }



        [XmlElement(ElementName = "FiscalMode")]

        public int FiscalMode { get; set; }

    }



    [XmlRoot(ElementName = "PaymentTypes")]

    public class PaymentTypeList {

        [XmlElement(ElementName = "PaymentType")]

        public List<PaymentTypeInfo> PaymentType { get; set; }

    }



    [XmlRoot(ElementName = "Currency")]

    public class CurrencyInfo {

        /// <summary>
        /// Unlike the other records, the identifier element here is capitalised Id, so a lowercase
        /// id element is ignored and leaves 0.
        /// </summary>
        [XmlElement(ElementName = "Id")]

        public long Id { get; set; }



        [XmlElement(ElementName = "Name")]

        public string Name { get; set; }



        /// <summary>
        /// ExchangeRate is double and is read in invariant format, so 1.95 parses while 1,95 fails
        /// the document.
        /// </summary>
        [XmlElement(ElementName = "ExchangeRate")]

        public double ExchangeRate { get; set; }

    }



    [XmlRoot(ElementName = "Currencies")]

    public class CurrencyList {

        [XmlElement(ElementName = "Currency")]

        public List<CurrencyInfo> Currency { get; set; }

    }





    /// <summary>
    /// The root element is uppercase ROOT. Because XML names are case-sensitive, reading a document
    /// whose root is Root with this type throws rather than matching. Every field, Status and
    /// OperationId included, is a string, so callers compare or parse the text themselves.
    /// </summary>
    [XmlRoot(ElementName = "ROOT")]

    public class OperationResult {

        [XmlElement(ElementName = "STATUS")]

        public string Status { get; set; }



        [XmlElement(ElementName = "OPERATION_ID")]

        public string OperationId { get; set; }



        [XmlElement(ElementName = "ACCT")]

        public string ACCT { get; set; }



        /// <summary>
        /// ErrorDescription is plain text. It is not used to decide anything in this class, so
        /// callers read it alongside Status.
        /// </summary>
        [XmlElement(ElementName = "ERROR_DESCRIPTION")]

        public string ErrorDescription { get; set; }



        [XmlElement(ElementName = "UNP")]

        public string Unp { get; set; }

    }



}
