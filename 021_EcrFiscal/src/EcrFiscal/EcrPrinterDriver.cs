/*
 * Drives a networked fiscal cash register as an add-in printer driver, talking to it through an
 * Ethernet connector with binary-framed, Triple-DES-encrypted JSON messages. Connect stores the
 * credentials and opens the socket. When no session key is held, GetStatus sends a key-exchange
 * request and then a login request, both encrypted with a key derived from the admin password, and
 * keeps the session key from the login reply. OpenFiscal, AddItem and Payment only build a Receipt
 * in memory; CloseFiscal makes sure a session exists, stamps the next sequence number, encrypts
 * the receipt with the session key and sends it. Key-exchange, login and receipt requests are each
 * followed by GetResult, which reads the 11-byte response header, turns a non-OK result code into
 * a HardwareErrorException and leaves the response payload in the shared EcrSession.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Warehouse.Hardware;
using Warehouse.Hardware.Drivers;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Localization;


namespace EcrFiscal
{
    /// <summary>
    /// The driver keeps all device state in one EcrSession (_ecr), created by Initialize and shared
    /// by every method. Connect or Initialize must therefore run before GetStatus, AddItem, Payment
    /// or CloseFiscal touch _ecr.
    /// </summary>
    [Extension("/Warehouse/Business/Drivers")]
    public class EcrPrinterDriver : CashReceiptPrinterBase<EthernetDeviceConnector>, IAddinDriver
    {
        #region Variables

        #region Constants

        private const byte STX = 0x02;
        private const byte ETX = 0x03;
        private const byte EOT = 0x04;
        private const byte ENQ = 0x05;
        private const byte SYN = 0x05;
        private const byte ACK = 0x06;
        private const byte DLE = 0x10;
        private const byte NAK = 0x15;
        private const byte CAN = 0x18;
        private const byte FS = 0x1C;
        #endregion
        #region Protocol Version
        // Protocol version
        private static byte[] PROTOCOL_VERSION = { 0x00, 0x02 };
        #endregion
        #region Request Header
        // Request message header
        // 0xD5, 0x80, 0xD4, 0xB4, 0xD5, 0x84, <protocol version 0x0000 ..0xFFFF >
        private static byte[] REQUEST_HEADER = new byte[] { 0xd5, 0x80, 0xd4, 0xb4, 0xd5, 0x84, PROTOCOL_VERSION[0], PROTOCOL_VERSION[1] };
        #endregion
        /// <summary>
        /// ECR
        /// </summary>
        EcrSession _ecr;
        bool temporaryHide = false;
        private static int charsPerLine = 0;

        /// <summary>
        /// Stays null until SupportedCommands is first read; after that the same list instance is
        /// returned.
        /// </summary>
        private List<DeviceCommands> supportedCommands = null;
        #endregion
        #region Methods

        #region SDK Methods
        /// <summary>
        /// Builds a new dictionary on every call, so callers may change the result without
        /// affecting later calls.
        /// </summary>
        public override SerializableDictionary<string, object> GetAttributes()
        {
            SerializableDictionary<string, object> attributes = new SerializableDictionary<string, object>();
            attributes.Add(StringTable.GetText0(), true);
            attributes.Add(StringTable.GetText1(), true);
            attributes.Add(StringTable.GetText2(), true);
            attributes.Add(StringTable.GetText3(), StringTable.GetText4());
            attributes.Add(StringTable.GetText5(), true);
            attributes.Add(StringTable.GetText6(), StringTable.GetText7());
            attributes.Add(StringTable.GetText8(), true);
            attributes.Add(StringTable.GetText9(), StringTable.GetText4());
            attributes.Add(StringTable.GetText10(), true);
            attributes.Add(StringTable.GetText11(), 1251);
            return attributes;
        }

        /// <summary>
        /// Lazily fills the cached list on the first read. Later reads return that same list
        /// object, so a caller that edits it changes what every other caller sees.
        /// </summary>
        public override List<DeviceCommands> SupportedCommands
        {
            get
            {
                if (supportedCommands == null)
                {
                    supportedCommands = new List<DeviceCommands>();
                    supportedCommands.Add(DeviceCommands.PrintLogo);
                    supportedCommands.Add(DeviceCommands.PrintBarcode);
                    supportedCommands.Add(DeviceCommands.X);
                    supportedCommands.Add(DeviceCommands.Z);
                    supportedCommands.Add(DeviceCommands.Encash);
                }
                return supportedCommands;
            }
        }

        /// <summary>
        /// Reports exactly one device entry, whose name and model text both come from the string
        /// table.
        /// </summary>
        public override DeviceInfo[] GetSupportedDevices()
        {
            return new DeviceInfo[] {
                    new DeviceInfo(StringTable.GetText12(), StringTable.GetText13())
                    };
        }
        #endregion

        #region Device Initialization
        /// <summary>
        /// Creates the session only once. Repeated calls keep the existing key, sequence counter
        /// and credentials instead of resetting them.
        /// </summary>
        public override void Initialize()
        {
            if (_ecr == null)
            {
                _ecr = new EcrSession();
                _ecr.receipt = new Receipt();
                _ecr.itemsList = new List<ReceiptItem>();
            }
        }
        #endregion

        #region Device Connection
        /// <summary>
        /// Reconnects if the socket dropped and fails with HardwareErrorException if that does not
        /// work. It then logs in only when no usable session key exists. Because it is called at
        /// both the start and end of CloseFiscal, a lost key is re-established without the caller
        /// doing anything.
        /// </summary>
        public override void GetStatus()
        {
            try
            {
                if (!Connector.IsConnected)
                {
                    Connector.Connect();
                }
            }
            catch (Exception)
            {
                lastErrorState.SetError(StringTable.GetText14());
                throw new HardwareErrorException(lastErrorState, new Exception((StringTable.GetText14())));
            }
            if (!Connector.IsConnected)
            {
                lastErrorState.SetError(StringTable.GetText14());
                _ecr.errorCode = EcrSession.EcrErrorCode.GeneralError;
                throw new HardwareErrorException(lastErrorState, new Exception(StringTable.GetText14()));
            }
            lastErrorState.Clear();
            _ecr.errorCode = EcrSession.EcrErrorCode.OK;
            // Requesting for session key if it is not established already
            if (_ecr.key == null || _ecr.key.keyBytes.Length == 0)
            {
                // Key exchange comes first. Its payload is encrypted with the password-derived
                // key, because no session key exists yet at this point.
                _ecr.request = _ecr.BuildKeyExchangeRequest();
                Connector.SendMessage(_ecr.request);
                GetResult();
                if (_ecr.errorCode != EcrSession.EcrErrorCode.OK)
                {
                    return;
                }
                // The key-exchange reply is decrypted only into answerString. The session key
                // itself comes from the login reply that follows.
                _ecr.DecryptAnswer();
                _ecr.request = _ecr.BuildLoginRequest();
                Connector.SendMessage(_ecr.request);
                GetResult();
                if (_ecr.errorCode != EcrSession.EcrErrorCode.OK)
                {
                    return;
                }
                // Reads the login reply left in _ecr.answer by the preceding GetResult, so nothing
                // may run another request between that call and this one.
                _ecr.LoadSessionKey();
            }
        }
        /// <summary>
        /// Starts a new receipt by discarding any items and payments collected so far. The session
        /// key and sequence counter are kept.
        /// </summary>
        public override void OpenFiscal()
        {
            // Prepare receipt details
            _ecr.receipt = new Receipt();
            _ecr.itemsList = new List<ReceiptItem>();
        }
        /// <summary>
        /// Converts one sale line into a ReceiptItem and queues it for CloseFiscal; nothing is sent
        /// to the device here. A code that is not an integer makes Convert.ToInt32 throw, and that
        /// exception reaches the caller before the item is added.
        /// </summary>
        public override void AddItem(string code,
                                    string name,
                                    double qty,
                                    string unitCode,
                                    double price,
                                    double sumWithoutTax,
                                    double tax,
                                    FiscalPrinterTaxGroup taxGroup)
        {            
            // Only a negative tax value is kept, made positive and used as the discount
            // percentage; zero or positive values give no discount. For example, -5 becomes 5, and
            // 3 becomes 0.
            if (tax < 0)
            {
                tax *= -1;
            }
            else
            {
                tax = 0;
            }
			ReceiptItem _item = new ReceiptItem();
			// DEPARTMENT - Department. Range 1 ... 19.
            _item.dep = (int)taxGroup + 1;			
			// Departments must lie in 1 to 19. Tax group 0 maps to department 1, and a group whose
			// value plus one falls outside that range also falls back to 1.
			if(_item.dep < 1 || _item.dep > 19)
			{
				_item.dep = 1;
			}
			// PRICE - Price of unit.
			_item.price = (decimal)price;
			// QTY     - Quantity of unit.
			_item.qty = (decimal)qty;
			// ADG CODE
			try
            {
				// For a name such as "AB12#Bread", adgCode becomes "AB12" and productName "Bread",
				// and any further '#' parts are dropped. A name without '#' makes index 1 throw,
				// so the catch stores a string-table code and the whole name instead.
				_item.adgCode = name.Split('#')[0];
				_item.productName = name.Split('#')[1];
            }
            catch (Exception)
            {
				_item.adgCode = StringTable.GetText15();
				_item.productName = name;
            }
            // CODE     - Product code.
            _item.productCode = Convert.ToInt32(code);
			_item.unit = unitCode;
			// DISCOUNT TYPE - Discount type for POS
			_item.discountType = 1;
			// DISCOUNT - Discount percentage for POS quantity based on DisType
			_item.discount = (decimal)tax;
			// ADDITIONAL DISCOUNT TYPE - Discount type for POS
			_item.additionalDiscountType = 8;
			// ADDITIONAL DISCOUNT - Discount percentage for POS quantity based on AddDisType
			_item.additionalDiscount = (decimal)tax;
			// DP       - Discount / addition percentage for row.
			_item.dp = (decimal)tax;
			// TOTAL PRICE
			_item.totalPrice = _item.price * _item.qty * (1 - _item.dp / 100);

			// totalPrice, set just above, is price × qty × (1 − dp/100); for example, price 10,
			// qty 3 and dp 5 give 28.5. Items accumulate in itemsList until CloseFiscal copies
			// them into the receipt.
			_ecr.itemsList.Add(_item);
        }
        /// <summary>
        /// Cash amounts add to paidAmount, and every other payment type adds to paidAmountCard.
        /// Repeated calls accumulate until OpenFiscal replaces the receipt.
        /// </summary>
        public override void Payment(double amount, BasePaymentType type, string changeRcp, string txnResponseCode = "", double tipAmount = 0)
        {
            if(type == BasePaymentType.Cash)
            {
                _ecr.receipt.paidAmount += (decimal)amount;
            }
            else
            {
                _ecr.receipt.paidAmountCard += (decimal)amount;
            }
        }
        /// <summary>
        /// Sends the collected receipt in a single encrypted request. GetStatus runs first so that
        /// a session key exists before BuildReceiptRequest reads key.keyBytes.
        /// </summary>
        public override void CloseFiscal()
        {
			GetStatus();
			if (_ecr.errorCode != EcrSession.EcrErrorCode.OK)
			{
				return;
			}

			// Post-increment: the receipt carries the current counter value and the counter moves
			// on. With seq at 4, the receipt gets 4 and the next request gets 5.
			_ecr.receipt.seq = _ecr.seq++;
			_ecr.receipt.useExtPOS = true;
			_ecr.receipt.mode = 2;

			// Snapshots the item list into the array that is serialized. Items added after this
			// point do not reach this receipt.
			_ecr.receipt.items = _ecr.itemsList.ToArray();

			_ecr.receipt.partialAmount = 0;
			_ecr.receipt.prePaymentAmount = 0;

			// Encrypted with the session key from login, not the password-derived key used during
			// key exchange and login.
			_ecr.request = _ecr.BuildReceiptRequest(_ecr.receipt);
			Connector.SendMessage(_ecr.request);

			// A non-OK result makes GetResult throw, so a rejected receipt surfaces as
			// HardwareErrorException carrying the device's error text.
			GetResult();
			if (_ecr.errorCode != EcrSession.EcrErrorCode.OK)
			{
				return;
			}
			// Request status
			GetStatus();
		}

        /// <summary>
        /// Applies settings and credentials only when the socket is not already connected.
        /// Reconnecting through an open connector therefore keeps the earlier password and
        /// operator. Any failure, including a missing or non-numeric parameter, is reported through
        /// lastErrorState and rethrown as HardwareErrorException.
        /// </summary>
        public override void Connect(ConnectParametersCollection parameters)
        {
            Initialize();
            try
            {
                if (!Connector.IsConnected)
                {
                    // Five-second read timeout, in milliseconds, for the connector's blocking
                    // reads.
                    Connector.ReadTimeout = 5000;
                    Connector.SetNetworkAddress(parameters);
                    Connector.SetNetworkPort(parameters);
                    // Keeps the socket open between requests; otherwise the session key would be
                    // tied to a connection that could close.
                    Connector.AutoDisconnect = false;
                    Connector.Connect();                    
                    SetEncoding(parameters);
                    // These values feed DeriveKey and BuildLoginRequest. password must hold a
                    // number, because it is later converted to the integer PIN.
                    _ecr.password = parameters[ConnectParameters.Password].ToString();
                    _ecr.adminPassword = parameters[ConnectParameters.AdminPassword].ToString();
                    _ecr.operatorId = Convert.ToInt32(parameters[ConnectParameters.OperatorID]);
                }
            }
            catch (Exception ex)
            {
                lastErrorState.SetError(ex.Message);
                _ecr.errorCode = EcrSession.EcrErrorCode.GeneralError;
                throw new HardwareErrorException(lastErrorState, new Exception(StringTable.GetText14()));
            }
            if (!Connector.IsConnected)
            {
                lastErrorState.SetError(StringTable.GetText14());
                _ecr.errorCode = EcrSession.EcrErrorCode.GeneralError;
                throw new HardwareErrorException(lastErrorState, new Exception(StringTable.GetText14()));
            }
        }

        /// <summary>
        /// Reads one response. The 11-byte header is read first, then exactly the number of payload
        /// bytes that the header announces. The payload goes to _ecr.answer, and the whole frame
        /// (header plus payload) is returned.
        /// </summary>
        private byte[] GetResult()
        {
            List<byte> msg = new List<byte>();
            int b = 0;
            int ch = 1000;
			_ecr.answer = new byte[] { };
			_ecr.errorCode = EcrSession.EcrErrorCode.OK;

			// Polls up to 1000 times at 10 ms intervals, roughly ten seconds, for the first byte
			// of the reply to arrive.
			while (Connector.BytesToRead == 0 && ch > 0)
            {
                Thread.Sleep(10);
                ch--;
            }
            int Tot = Connector.BytesToRead;
            // Reads no more than the bytes already buffered, capped at the 11 header bytes, so the
            // payload stays in the connector for the loop further down.
            while (Tot > 0 && msg.Count < 11)
            {
                try
                {
                    b = Connector.ReceiveByte();
                    msg.Add((byte)b);
                    Tot--;
                }
                catch (Exception)
                {
                    b = -1;
                    break;
                }
            }
            // A short or failed header read disconnects before throwing. Disconnect also drops the
            // session key, so the next GetStatus logs in again.
            if (b == -1 || msg.Count < 11)
            {
                lastErrorState.SetError(StringTable.GetText16());
				_ecr.errorCode = EcrSession.EcrErrorCode.GeneralError;
                Disconnect();
                throw new HardwareErrorException(lastErrorState, new Exception(StringTable.GetText14()));
            }
            // Result
            int res = BitConverter.ToInt16(new byte[] { msg[6], msg[5] }, 0);
			// The result code is big-endian in bytes 5–6 on little-endian hosts. For example, 0x00
			// 0xC8 gives 200, which is OK; any other number is cast straight into the enum, even
			// one that has no named member.
			_ecr.errorCode = (EcrSession.EcrErrorCode)res;

			if (_ecr.errorCode != EcrSession.EcrErrorCode.OK)
			{
				string errorMessage = StringTable.GetText17();

				// A few codes map to localized messages. Any other code is shown as its enum name
				// (or bare number), a separator text and the numeric value.
				switch(_ecr.errorCode)
				{
					case EcrSession.EcrErrorCode.PrinterGeneralError:
					case EcrSession.EcrErrorCode.PrinterInitError:
						{
							errorMessage = StringTable.GetText18();
							break;
						}
					case EcrSession.EcrErrorCode.PrinterNoPaper:
						{
							errorMessage = StringTable.GetText16();
							break;
						}
					case EcrSession.EcrErrorCode.OperatorPasswordError:
						{
							errorMessage = StringTable.GetText19();
							break;
						}
					case EcrSession.EcrErrorCode.PaymentLessThanTotal:
						{
							errorMessage = StringTable.GetText20();
							break;
						}
					case EcrSession.EcrErrorCode.OK:
						{
							break;
						}
					default:
						{
							errorMessage = _ecr.errorCode.ToString() + StringTable.GetText21() + ((int)_ecr.errorCode).ToString();
							break;
						}

				}

                lastErrorState.SetError(errorMessage);
                throw new HardwareErrorException(lastErrorState, new Exception(StringTable.GetText14()));
			}

            // Payload length, big-endian in bytes 7–8. For example, 0x00 0x18 means 24 more bytes
            // are read one at a time through the connector's timeout-bound reads.
            int n = BitConverter.ToInt16(new byte[] { msg[8], msg[7] }, 0);
            var data = new List<byte>();
            while (n > 0)
            {
                b = Connector.ReceiveByte();
                msg.Add((byte)b);
                data.Add((byte)b);
                n = n - 1;
            }
			_ecr.answer = data.ToArray();
            return msg.ToArray();
        }
        /// <summary>
        /// Does nothing when there is no connection. Otherwise it tells the device to end the
        /// session if a key exists, then closes the socket. No reply to the disconnect request is
        /// read.
        /// </summary>
        public override void Disconnect()
        {
            if (Connector == null || !Connector.IsConnected)
            {
                return;
            }
            try
            {
                // Sending a disconnect needs the session key. Clearing it afterwards forces the
                // key exchange and login to run again on the next GetStatus.
                if (_ecr != null && _ecr.key != null)
                {
					_ecr.request = _ecr.BuildDisconnectRequest();
					Connector.SendMessage(_ecr.request);
					_ecr.key = null;
				}
            }
            catch (Exception ex)
            {
                lastErrorState.SetError(StringTable.GetText14());
                throw new HardwareErrorException(lastErrorState, ex);
            }
            // Reached only when the disconnect request did not throw; a send failure escapes
            // before the socket is closed.
            Connector.Disconnect();
        }
        #endregion
        /// <summary>
        /// Hashes the UTF-8 admin password with SHA-256 and keeps the first 24 of the 32 hash
        /// bytes, the size of a three-key Triple DES key. The same password always yields the same
        /// key, which is how key exchange and login replies can be decrypted.
        /// </summary>
        public static byte[] DeriveKey(string adminPassword)
        {
            var key = new byte[24];
            var adminPasswordBytes = System.Text.Encoding.UTF8.GetBytes(adminPassword);

            var cryptoServiceProvider = new SHA256Managed();
            var sha256HashBytes = cryptoServiceProvider.ComputeHash(adminPasswordBytes);
            Array.Copy(sha256HashBytes, key, 24);

            return key;
        }
        #endregion

        /// <summary>
        /// Holds the credentials, session key, sequence counter, last request and last reply,
        /// together with the receipt being built. It also builds each framed request for the
        /// driver.
        /// </summary>
        protected class EcrSession
        {
            #region Errors
            // Result Codes (Response errors)
            public enum EcrErrorCode
            {
                /// <summary>
                /// GetResult casts the device's numeric result straight to this enum, so these
                /// values must match the device's codes exactly; 200 is the only success value.
                /// </summary>
                OK = 200,
                InternalECRError = 500,
                RequestError = 400,
                AccessDenied = 403,
                OperationCodeError = 404,
                PasswordEncryptError = 101,
                SessionKeyEncryptError = 102,
                SequenceNumberError = 104,
                JSONFormatError = 105,
                NotLastReceiptRecord = 141,
                PrinterGeneralError = 143,
                PrinterInitError = 144,
                PrinterNoPaper = 145,
                OperatorPasswordError = 111,
                OperatorNotExists = 112,
                OperatorDisabled = 113,
                OperatorActionError = 121,
                DepartmentNotExists = 151,
                PaymentLessThanTotal = 152,
                NeedSynchronizeECR = 155,
                WrongNumberRefundReceipt = 157,
                ReceiptAlreadyRefunded = 158,
                PriceAndQttyCheckFault = 159,
                PercentCheckFault = 160,
                ItemCodeEmpty = 161,
                ItemNameEmpty = 162,
                ReceiptTotalOverflow = 163,
                NonCashPaymentFault = 164,
                RowIsEmptyOrNegative = 165,
                RowCalculationError = 166,
                GeneralError = 255
            }
            #endregion

            public string password;

            public string adminPassword;
            public int operatorId;

            /// <summary>
            /// Null until a login succeeds and set back to null by Disconnect; GetStatus treats
            /// null or an empty keyBytes as "no session".
            /// </summary>
            public SessionKey key;
            /// <summary>
            /// Last framed request built, kept only until it is sent.
            /// </summary>
            public byte[] request;
            /// <summary>
            /// Payload bytes of the most recent reply, still encrypted; GetResult replaces it with
            /// an empty array before every read.
            /// </summary>
            public byte[] answer;
            /// <summary>
            /// Starts at 0 and is advanced by both receipts and disconnect requests, so both kinds
            /// of message draw from one counter.
            /// </summary>
            public int seq;
            public EcrErrorCode errorCode;


            public List<ReceiptItem> itemsList;
            public Receipt receipt;
            public string answerString = null;

            /// <summary>
            /// Decrypts the login reply with the password-derived key and parses it as JSON. The
            /// base64 "key" field becomes keyBytes, which later requests use as the Triple DES key.
            /// The key string is then replaced by those bytes decoded with the default encoding.
            /// </summary>
            public void LoadSessionKey()
            {

                string jsonAnswer = System.Text.Encoding.UTF8.GetString(EcrPrinterDriver.TripleDesCipher.Decrypt(answer, DeriveKey(adminPassword)));
                key = JsonConvert.DeserializeObject<SessionKey>(jsonAnswer);
                key.keyBytes = Convert.FromBase64String(key.key);
                key.key = System.Text.Encoding.Default.GetString(key.keyBytes);
            }

            /// <summary>
            /// Decrypts the current answer with the password-derived key and stores it as text
            /// only; no session state changes.
            /// </summary>
            public void DecryptAnswer()
            {
                answerString = System.Text.Encoding.UTF8.GetString(EcrPrinterDriver.TripleDesCipher.Decrypt(answer, DeriveKey(adminPassword)));
            }

            /// <summary>
            /// Every request frame has the same layout: the 8-byte header (6 fixed bytes plus the
            /// protocol version), an operation byte (0x01 for key exchange), 0x00, a big-endian
            /// 2-byte length, and then the encrypted JSON.
            /// </summary>
            public byte[] BuildKeyExchangeRequest()
            {
                KeyExchangeRequest c = new KeyExchangeRequest();
                c.password = adminPassword;
                var key = DeriveKey(adminPassword);
                var message = EcrPrinterDriver.TripleDesCipher.Encrypt(c.ToJson(), key);

                List<byte> request = new List<byte>();
                request.AddRange(REQUEST_HEADER);
                request.Add(0x01);
                request.Add(0x00);
                // On little-endian hosts, a 40-byte message gives {0x28, 0x00}, so byte 1 is
                // written before byte 0 to send 0x00 0x28.
                var messageLength = BitConverter.GetBytes((short)message.Length);
                request.Add(messageLength[1]);
                request.Add(messageLength[0]);
                request.AddRange(message);
                return request.ToArray();
            }

            /// <summary>
            /// Operation 0x02. It carries the admin password, operator id and PIN, encrypted with
            /// the password-derived key because no session key exists yet.
            /// </summary>
            public byte[] BuildLoginRequest()
            {
                LoginRequest o = new LoginRequest();
                o.password = adminPassword;
                o.cashier = operatorId;
                // Throws FormatException when the stored password is not a whole number.
                o.pin = Convert.ToInt32(password);

                byte[] key = DeriveKey(adminPassword);

                var message = EcrPrinterDriver.TripleDesCipher.Encrypt(o.ToJson(), key);
                List<byte> request = new List<byte>();
                request.AddRange(REQUEST_HEADER);
                request.Add(0x02);
                request.Add(0x00);
                var messageLength = BitConverter.GetBytes((short)message.Length);
                request.Add(messageLength[1]);
                request.Add(messageLength[0]);
                request.AddRange(message);
                return request.ToArray();
            }
            /// <summary>
            /// Operation 0x03. It needs a loaded session key, and it takes the next sequence number
            /// just as a receipt does.
            /// </summary>
            public byte[] BuildDisconnectRequest()
            {
                DisconnectRequest f = new DisconnectRequest();
                f.seq = seq++;
                byte[] key = this.key.keyBytes;
                var message = EcrPrinterDriver.TripleDesCipher.Encrypt(f.ToJson(), key);

                List<byte> request = new List<byte>();
                request.AddRange(REQUEST_HEADER);
                request.Add(0x03);
                request.Add(0x00);
                var messageLength = BitConverter.GetBytes((short)message.Length);
                request.Add(messageLength[1]);
                request.Add(messageLength[0]);
                request.AddRange(message);
                return request.ToArray();
            }
            /// <summary>
            /// Operation 0x04. The receipt's JSON field names are its public field names, encrypted
            /// with the session key loaded at login.
            /// </summary>
            public byte[] BuildReceiptRequest(Receipt receipt)
            {
                byte[] key = this.key.keyBytes;
                var message = EcrPrinterDriver.TripleDesCipher.Encrypt(receipt.ToJson(), key);
                List<byte> request = new List<byte>();
                request.AddRange(REQUEST_HEADER);
                request.Add(0x04);
                request.Add(0x00);
                var messageLength = BitConverter.GetBytes((short)message.Length);
                request.Add(messageLength[1]);
                request.Add(messageLength[0]);
                request.AddRange(message);
                return request.ToArray();
            }

            /// <summary>
            /// Packs a decimal string into BCD, two digits per byte. Text that does not parse as a
            /// long yields an empty array.
            /// </summary>
            public byte[] StringToBCD(String txt, int? nBytes)
            {

                long l = 0;
                int n = (nBytes == null ? 0 : (int)nBytes);
                if (n == 0)
                {
                    // Without an explicit size, "12345" (5 characters) gives ceil(6/2) = 3 bytes.
                    n = (int)Math.Ceiling((decimal)(txt.Length + 1) / 2);
                }
                if (long.TryParse(txt, out l))
                {
                    return this.ToBcdBytes(l, n);
                }
                else
                {
                    return new byte[] { };
                }
            }
            /// <summary>
            /// Sizes the output from the number's own digit count through StringToBCD.
            /// </summary>
            public byte[] ToBcdBytes(long l)
            {
                return this.StringToBCD(l.ToString(), null);
            }

            /// <summary>
            /// Fills bytes from the end, low digit in the low nibble. For example, 12345 into 3
            /// bytes gives 0x01 0x23 0x45; digits beyond nBytes × 2 are dropped.
            /// </summary>
            public byte[] ToBcdBytes(long l, int nBytes)
            {
                byte[] b = new byte[nBytes];

                for (int i = 0; i < nBytes; i++)
                {
                    b[nBytes - i - 1] = (byte)(l % 10);
                    l = l / 10;
                    b[nBytes - i - 1] |= (byte)((l % 10) << 4);
                    l = l / 10;
                }
                return b;
            }
            /// <summary>
            /// Reverses ToBcdBytes by reading high nibble then low nibble per byte: 0x01 0x23 0x45
            /// accumulates 1, then 123, then 12345.
            /// </summary>
            public static long FromBcdBytes(ICollection<byte> b)
            {
                int i = 0;
                foreach (byte e in b)
                {
                    i = i * 100;
                    i = i + 10 * (e >> 4);
                    i = i + (e & 0x0f);
                }
                return i;
            }
        }

        /// <summary>
        /// Serialized as the receipt payload; the field names are the JSON keys the device sees, so
        /// renaming a field changes the wire format.
        /// </summary>
        public class Receipt : JsonMessage
        {
            public int seq;
            public decimal paidAmount;
            public decimal paidAmountCard;
            public decimal partialAmount;
            public decimal prePaymentAmount;
            public int mode;
            public bool useExtPOS;
            public ReceiptItem[] items;

            public Receipt() : base()
            {
                // Starts with an empty item array so that serialization never emits a null items
                // list.
                this.items = new ReceiptItem[] { };
            }


        }

        /// <summary>
        /// One receipt line as sent to the device. AddItem fills every field, and each field name
        /// becomes a JSON key.
        /// </summary>
        public class ReceiptItem : JsonMessage
        {
            public int dep;
            public decimal qty;
            public decimal price;
            public int productCode;
            public decimal discount;
            public int discountType;
            public decimal additionalDiscount;
            public int additionalDiscountType;
            public string productName;
            public decimal dp;
            public string unit;
            public string adgCode;
            public decimal totalPrice;
        }

        /// <summary>
        /// Filled from the login reply. key arrives as base64 text and keyBytes holds its decoded
        /// bytes.
        /// </summary>
        public class SessionKey : JsonMessage
        {
            public string key;
            public byte[] keyBytes;
            public char[] keyChars;
        }

        /// <summary>
        /// Login payload, encrypted with the password-derived key; cashier is the operator id from
        /// the connection parameters.
        /// </summary>
        public class LoginRequest : JsonMessage
        {
            public string password;
            public int cashier;

            // Operator PIN.
            public int pin;
        }

        /// <summary>
        /// Key-exchange payload, carrying only the admin password.
        /// </summary>
        public class KeyExchangeRequest : JsonMessage
        {
            public string password;
        }

        /// <summary>
        /// Disconnect payload, carrying only the sequence number.
        /// </summary>
        public class DisconnectRequest : JsonMessage
        {
            public int seq;
        }

        /// <summary>
        /// Newtonsoft serializes the public fields of the runtime type, so each message subclass
        /// emits its own fields under their declared names.
        /// </summary>
        public class JsonMessage
        {
            public string ToJson()
            {
                return JsonConvert.SerializeObject(this);
            }
        }

        /// <summary>
        /// Triple DES in ECB mode with PKCS7 padding. Both directions must use the same mode,
        /// padding and key for the device's messages to round-trip.
        /// </summary>
        public static class TripleDesCipher
        {
            /// <summary>
            /// Encodes the text as UTF-8 and encrypts it; the padding always yields a multiple of 8
            /// bytes, for example 20 bytes of input become 24.
            /// </summary>
            public static byte[] Encrypt(string input, byte[] key)
            {
                //Defining encoder (UTF8) and 'input' string to bytes
                var dataToEncrypt = System.Text.Encoding.UTF8.GetBytes(input);
                TripleDESCryptoServiceProvider tDESalg = new TripleDESCryptoServiceProvider();
                // Must stay identical to the settings in Decrypt, or replies will not decrypt.
                tDESalg.Mode = CipherMode.ECB;
                tDESalg.Padding = PaddingMode.PKCS7;

                //defining 'key' as our encryption key
                tDESalg.Key = key;

                //Encryption by TransformFinalBlock()
                byte[] encryptedData = tDESalg.CreateEncryptor().TransformFinalBlock(dataToEncrypt, 0, dataToEncrypt.Length);

                //Clear Crypto Service Provider 
                tDESalg.Clear();
                return encryptedData;
            }
            /// <summary>
            /// Returns the raw plaintext bytes, which callers decode as UTF-8. A wrong key or a
            /// truncated message normally fails with a CryptographicException when the padding is
            /// removed.
            /// </summary>
            public static byte[] Decrypt(byte[] encryptedMessage, byte[] key)
            {
                //Data to decrypt
                byte[] dataToDecrypt = encryptedMessage;

                //defining our encryption service
                TripleDESCryptoServiceProvider tDESalg = new TripleDESCryptoServiceProvider();

                //defining 'key' as our encryption key
                tDESalg.Key = key;

                tDESalg.Mode = CipherMode.ECB;
                tDESalg.Padding = PaddingMode.PKCS7;

                //Decrypt by TransformFinalBlock()
                byte[] plainText = tDESalg.CreateDecryptor().TransformFinalBlock(dataToDecrypt, 0, dataToDecrypt.Length);

                //Clear Crypto Service Provider 
                tDESalg.Clear();
                return plainText;

            }
        }
    }
}
