/*
 * Builds SQL text for inventory list models, daily and per-id container lookups, record saves and
 * a full stock-balance rebuild, and runs it through the provider member. Each statement is put
 * together from StringTable fragments, field aliases from fieldsTable and configuration switches.
 * The list-model methods differ only in the template they format and the aliases they pass, so
 * each one's argument order must match its template's placeholders. RebuildStockBalances reads
 * current quantities per location outside the transaction, then runs a fixed sequence of
 * statements inside one DbTransaction, writes per-good corrections, rewrites counters and finally
 * reconciles the stored quantities. The update, insert-style and save methods build column lists
 * from DbParam names and bind the same parameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using App.Text;
using Buffers;
using Warehouse.Business;
using Warehouse.Data;
using Warehouse.Data.Model;

namespace App.Inventory
{
    public partial class InventoryQueries : QueryProviderBase
    {
        /// <summary>
        /// Concatenates ten fragment/alias pairs in a fixed order, and forReport swaps two of the
        /// fragments. When forReport is false, the result of c() follows GetString126 and nothing
        /// follows GetString127. When it is true, c() is not called and GetString128 is added after
        /// GetString127. The finished text and dataQuery go to ExecuteDataQuery, and its result is
        /// returned as is.
        /// </summary>
        public override IManageableListModel<T> CreateManageableListModel<T>(DataQuery dataQuery, bool forReport = false)
        {
            string query =
              $"{StringTable.StringAt450()}{fieldsTable.GetFieldAlias(DataField.LocationID)}" +
              $"{StringTable.GetString119()}{fieldsTable.GetFieldAlias(DataField.GoodID)}" +

              $"{StringTable.GetString120()}{fieldsTable.GetFieldAlias(DataField.LocationName)}" +
              $"{StringTable.GetString121()}{fieldsTable.GetFieldAlias(DataField.GoodName)}" +

              $"{StringTable.GetString122()}{fieldsTable.GetFieldAlias(DataField.LotId)}" +
              $"{StringTable.GetString123()}{fieldsTable.GetFieldAlias(DataField.Lot)}" +

              $"{StringTable.GetString124()}{fieldsTable.GetFieldAlias(DataField.QttyToDate)}" +
              $"{StringTable.GetString125()}{fieldsTable.GetFieldAlias(DataField.Value)}" +

              $"{StringTable.GetString126()}{(forReport ? string.Empty : c())}" +
              $"{StringTable.GetString127()}{(forReport ? StringTable.GetString128() : string.Empty)}" +

              $"{StringTable.GetString129()}";

            return provider.ExecuteDataQuery<T>(dataQuery, query);
        }

        /// <summary>
        /// Returns one table string unchanged, with no field aliases or parameters applied.
        /// </summary>
        protected override string GetQueryTemplate()
        {
            return StringTable.StringAt451();
        }

        /// <summary>
        /// Fills StringAt452 by position: {0} is GetString23, and {1} to {7} are the aliases of
        /// LocationID, GoodID, PriceIn, LotId, Lot, QttyToDate and Value in that order. Reordering
        /// these arguments moves columns in the generated text without any error.
        /// </summary>
        public override LazyListModel<T> CreateFormattedLazyModel<T>(DataQuery dataQuery)
        {
            string query =
            string.Format(StringTable.StringAt452(),
              StringTable.GetString23(),
              fieldsTable.GetFieldAlias(DataField.LocationID),
              fieldsTable.GetFieldAlias(DataField.GoodID),
              fieldsTable.GetFieldAlias(DataField.PriceIn),
              fieldsTable.GetFieldAlias(DataField.LotId),
              fieldsTable.GetFieldAlias(DataField.Lot),
              fieldsTable.GetFieldAlias(DataField.QttyToDate),
              fieldsTable.GetFieldAlias(DataField.Value));

            return provider.ExecuteDataQuery<T>(dataQuery, query);
        }

        /// <summary>
        /// DataHelper.Is24HoursMode picks the middle fragment, and selectedDate is bound as the
        /// only named parameter. Each result row maps to a container of long, double and long.
        /// </summary>
        public override List<ObjectsContainer<long, double, long>> LoadDailyContainers(DateTime selectedDate)
        {
            string query = StringTable.StringAt453() +
              (DataHelper.Is24HoursMode ? StringTable.GetString193() : StringTable.GetString192()) +
              StringTable.StringAt454();

            return provider.ExecuteList<ObjectsContainer<long, double, long>>(query,
              new DbParam(StringTable.GetString2(), selectedDate));
        }

        /// <summary>
        /// historyMasterId and the joined id list are written into the query text as literals
        /// rather than bound as parameters. Is24HoursMode picks between two fragments, and each
        /// result row maps to a container of long and double.
        /// </summary>
        public override List<ObjectsContainer<long, double>> LoadContainersByIds(DateTime selectedDate, long historyMasterId, List<long> jobCodeIDs)
        {
            // An empty jobCodeIDs list is replaced by GetString196 rather than an empty join.
            // Otherwise the ids are joined with GetString195, so 4, 9 and 12 become three values
            // separated by that string.
            string jobCodeIds = (jobCodeIDs.Count == 0) ? StringTable.GetString196() : string.Join(StringTable.GetString195(), jobCodeIDs.ToArray());
            string query =
                $"{StringTable.StringAt455()}{historyMasterId}{StringTable.GetString197()}" +
                $"{(DataHelper.Is24HoursMode ? StringTable.GetString198() : StringTable.GetString199())}" +
                $"{StringTable.GetString201()}{jobCodeIds}" +
                $"{StringTable.StringAt456()}";

            return provider.ExecuteList<ObjectsContainer<long, double>>(query);
        }

        /// <summary>
        /// Differs from LoadContainersByIds in two places. The joined ids always get the
        /// GetString203 prefix, with no separate case for an empty list, so an empty list leaves
        /// just the prefix. The closing fragment is StringAt457 instead of StringAt456.
        /// </summary>
        public override List<ObjectsContainer<long, double>> LoadContainersByIdsWithPrefix(DateTime selectedDate, long historyMasterId, List<long> jobCodeIDs)
        {
            string jobCodeIds = StringTable.GetString203() + string.Join(StringTable.GetString195(), jobCodeIDs.ToArray());
            string query =
                $"{StringTable.StringAt455()}{historyMasterId}{StringTable.GetString197()}" +
                $"{(DataHelper.Is24HoursMode ? StringTable.GetString198() : StringTable.GetString199())}" +
                $"{StringTable.GetString201()}{jobCodeIds}" +
                $"{StringTable.StringAt457()}";

            return provider.ExecuteList<ObjectsContainer<long, double>>(query);
        }

        /// <summary>
        /// Returns 1 when no location is found for selectedDate, 2 when any step inside the
        /// transaction throws (the exception is logged), and 0 after the transaction is completed.
        /// progressIncrement and displayMessage are called before each phase with the amounts and
        /// translated messages shown.
        /// </summary>
        public override int RebuildStockBalances(DateTime selectedDate, bool useAdditionalMarkerSavings, bool isStockTakingSave, bool clearCurrentInventory,
            Action<double> progressIncrement, Action<string> displayMessage)
        {
            // These location ids drive both the stock read before the transaction and the
            // reconciliation loop near the end, so both loops work over the same set.
            var locations = provider.ExecuteArray<int>(StringTable.GetString206(), new DbParam(StringTable.GetString2(), selectedDate));

            if (locations.Length == 0)
            {
                return 1;
            }

            progressIncrement(2);
            displayMessage(Translator.GetString(StringTable.GetString207()));

            // finalQuery is replaced only when the current inventory is kept. With
            // clearCurrentInventory set, no items are read and totalItems stays empty for the rest
            // of the run.
            string finalQuery = StringTable.GetString23();

            List<GoodLotRow> totalItems = new List<GoodLotRow>();

            // Caches the incoming price per good id across all locations, so a good found at
            // several locations costs only one price query per run.
            Dictionary<long, double> goodPricesIns = new Dictionary<long, double>();

            if (!clearCurrentInventory)
            {
                string hourCriteria = DataHelper.Is24HoursMode ? StringTable.GetString23() : StringTable.GetString208();

                // Under EAN13 items management, the column list embeds the hour criterion chosen
                // by 24-hour mode and the alias list becomes GetString23. Otherwise the default
                // names and aliases are kept.
                string inventoryColumnNames = StringTable.GetString209();
                string inventoryColumnAliases = StringTable.GetString210();

                if (BusinessDomain.AppConfiguration.ItemsManagementType == ItemsManagementType.EAN13)
                {
                    inventoryColumnNames = StringTable.GetString211() + hourCriteria + StringTable.GetString212();
                    inventoryColumnAliases = StringTable.GetString23();
                }

                // With lots enabled, the fixed StringAt458 query is used and the column and alias
                // fragments built above play no part. Without lots, they are spliced around
                // StringAt459.
                if (BusinessDomain.AppConfiguration.ItemsManagementUseLots)
                {
                    finalQuery = StringTable.StringAt458();
                }
                else
                {
                    finalQuery = $"{StringTable.GetString214()}{inventoryColumnNames}{StringTable.StringAt459()}{inventoryColumnAliases}{StringTable.GetString216()}";
                }

                foreach (int currentLocation in locations)
                {
                    displayMessage(Translator.GetString(StringTable.GetString207()));

                    progressIncrement(2);

                    // Runs once per location with the date and the location bound as parameters.
                    // Each returned row then gets its Location set from the loop variable, and the
                    // later Find calls match on that value.
                    GoodLotRow[] items = provider.ExecuteArray<GoodLotRow>(finalQuery,
                      new DbParam(StringTable.GetString2(), selectedDate), new DbParam(StringTable.GetString217(), currentLocation));

                    foreach (GoodLotRow item in items)
                    {
                        item.Location = currentLocation;

                        if (isStockTakingSave)
                        {
                            // Example: if good 42 appears at locations 1 and 3, the scalar price
                            // query runs at location 1 and the cached value is copied at location
                            // 3. The price query binds only the date, so the cached price does not
                            // vary by location.
                            if (goodPricesIns.ContainsKey(item.GoodID))
                            {
                                item.PriceIn = goodPricesIns[item.GoodID];
                            }
                            else
                            {
                                double priceIn = provider.ExecuteScalar<double>(StringTable.GetString218() + item.GoodID + StringTable.GetString219(),
                                  new DbParam(StringTable.GetString2(), selectedDate));

                                item.PriceIn = priceIn;

                                goodPricesIns.Add(item.GoodID, item.PriceIn);
                            }
                        }
                        progressIncrement(2);
                    }
                    // The rows are kept for the whole run, and their QttyToDate is adjusted later
                    // against stored history before they are passed on.
                    totalItems.AddRange(items);
                }
            }

            progressIncrement(10);
            displayMessage(Translator.GetString(StringTable.GetString220()));

            string getMarksQuery;

            if (useAdditionalMarkerSavings)
            {
                getMarksQuery = StringTable.GetString221();
            }
            else
            {
                getMarksQuery = StringTable.GetString222();
            }

            // The integers 16 and 36 are bound as two named parameters alongside the date, and the
            // rows returned feed the statements in the loop below.
            AccountOperationRow[] cips = provider.ExecuteArray<AccountOperationRow>(getMarksQuery,
              new DbParam(StringTable.GetString223(), 16),
              new DbParam(StringTable.GetString224(), 36),
              new DbParam(StringTable.GetString2(), selectedDate));

            // Everything from here up to Complete runs in one DbTransaction declared with using,
            // so it is disposed when the try block exits, whether or not Complete was reached.
            try
            {
                using var transaction = new DbTransaction(BusinessDomain.DataAccessProvider);

                // For each row string, three statement prefixes are executed in a fixed order,
                // each with the row appended as the tail of the text.
                foreach (string row in A(cips))
                {
                    progressIncrement(10);
                    provider.ExecuteNonQuery(StringTable.GetString225() + row);

                    progressIncrement(10);
                    provider.ExecuteNonQuery(StringTable.GetString226() + row);

                    progressIncrement(10);
                    provider.ExecuteNonQuery(StringTable.GetString227() + row);
                }

                progressIncrement(30);
                displayMessage(Translator.GetString(StringTable.GetString228()));

                // The twenty-two integers fill the template's numbered placeholders by position,
                // {0} being 13 and {21} being 39. The date is bound separately as a parameter.
                provider.ExecuteNonQuery(string.Format(StringTable.StringAt460(),
                  13, 33, 14, 12, 5, 6, 25, 24, 7, 8, 28,
                  3, 11, 2, 1, 4, 34, 82, 80, 81, 31, 39),
                  new DbParam(StringTable.GetString2(), selectedDate));

                progressIncrement(50);
                displayMessage(Translator.GetString(StringTable.GetString230()));

                // The numbers 15, 16 and 17 are joined with GetString195 into one list inside the
                // text, and 15 appears again in the following fragment.
                string documentsQuery = $"{StringTable.GetString231()}{15}{StringTable.GetString195()}{16}{StringTable.GetString195()}{17}" +
                  $"{StringTable.GetString232()}{15}{StringTable.GetString233()}";

                foreach (int documentId in provider.ExecuteList<int>(documentsQuery, new DbParam(StringTable.GetString2(), selectedDate)))
                {
                    progressIncrement(50);
                    displayMessage(Translator.GetString(StringTable.GetString230()));

                    // Detail ids are fetched for each document, and two statements run for each
                    // detail in the order shown.
                    List<long> detailIds = provider.ExecuteList<long>($"{StringTable.GetString234()}{16}{StringTable.GetString235()}{documentId}");

                    foreach (long detailId in detailIds)
                    {
                        progressIncrement(50);
                        provider.ExecuteNonQuery($"{StringTable.GetString236()}{16}{StringTable.GetString237()}{detailId}");

                        progressIncrement(50);
                        provider.ExecuteNonQuery($"{StringTable.GetString238()}{16}{StringTable.GetString237()}{detailId}");
                    }

                    // The statement covering the whole document runs only when that document had
                    // at least one detail, so documents without details are left untouched by this
                    // loop.
                    if (detailIds.Count > 0)
                    {
                        provider.ExecuteNonQuery($"{StringTable.GetString239()}{15}{StringTable.GetString195()}{16}{StringTable.GetString195()}{17}" +
                          $"{StringTable.GetString240()}{documentId}");
                    }
                }

                progressIncrement(60);
                displayMessage(Translator.GetString(StringTable.GetString241()));

                // string.Format is given only the format text, so it returns that text with any
                // doubled braces collapsed. A lone brace in the table string would make it throw
                // FormatException.
                provider.ExecuteNonQuery(string.Format(StringTable.GetString242()),
                  new DbParam(StringTable.GetString2(), selectedDate));

                progressIncrement(62);
                displayMessage(Translator.GetString(StringTable.GetString243()));

                provider.ExecuteNonQuery(string.Format(StringTable.GetString244()),
                  new DbParam(StringTable.GetString2(), selectedDate));

                progressIncrement(65);
                displayMessage(Translator.GetString(StringTable.StringAt461()));

                if (!clearCurrentInventory)
                {
                    // Runs only when stock was read earlier. For each good id returned for the
                    // date, a correction is computed from movement totals read before and after
                    // one statement.
                    List<int> goodIdsValues = provider.ExecuteList<int>(StringTable.GetString246(),
                      new DbParam(StringTable.GetString2(), selectedDate));

                    double addsQtyBefore = 0;
                    double subtractsQtyBefore = 0;
                    double addsQtyAfter = 0;
                    double subtractsQtyAfter = 0;
                    double movementQtyTotal = 0;

                    // One motive text is shared by every correction row in this run: the
                    // translated label, a separator, and the date formatted with the table's
                    // pattern.
                    string motiveValue = Translator.GetString(StringTable.GetString247()) + StringTable.GetString248() + selectedDate.ToString(StringTable.GetString249());

                    foreach (int goodIdValue in goodIdsValues)
                    {
                        progressIncrement(65);
                        addsQtyBefore = subtractsQtyBefore = addsQtyAfter = subtractsQtyAfter = 0;

                        var items = provider.ExecuteList<ObjectsContainer<int, double>>($"{StringTable.GetString250()}{goodIdValue}{StringTable.GetString251()}");

                        foreach (var item in items)
                        {
                            // Only direction codes -1 and 1 are taken, and the last row for each
                            // code wins. These totals are reset for each good, so a good with
                            // no row for a code counts it as zero.
                            if (item.Value1 == -1)
                                subtractsQtyBefore = item.Value2;
                            else if (item.Value1 == 1)
                                addsQtyBefore = item.Value2;
                        }

                        // Runs the per-good statement between the two identical reads, and the
                        // correction written below is the change those two reads show.
                        provider.ExecuteNonQuery($"{StringTable.GetString252()}{goodIdValue}{StringTable.GetString253()}",
                          new DbParam(StringTable.GetString2(), selectedDate));

                        // Repeats the first read's query exactly, so the before and after totals
                        // are comparable.
                        var itemsFix = provider.ExecuteList<ObjectsContainer<int, double>>($"{StringTable.GetString250()}{goodIdValue}{StringTable.GetString251()}");

                        foreach (var item in itemsFix)
                        {
                            if (item.Value1 == -1)
                                subtractsQtyAfter = item.Value2;
                            else if (item.Value1 == 1)
                                addsQtyAfter = item.Value2;
                        }

                        // Worked example: adds of 10 before and 4 after, with subtracts of 3
                        // before and 1 after, give 10 - 4 - (3 - 1) = 4. That yields sign 1,
                        // operationTypeId 7 and quantity 4. A total of -2 gives sign -1,
                        // operationTypeId 5 and quantity 2.
                        movementQtyTotal = addsQtyBefore -
                          addsQtyAfter -
                          (subtractsQtyBefore - subtractsQtyAfter);

                        int sign = Math.Sign(movementQtyTotal);

                        int operationTypeId = 0;

                        // A total of exactly zero also takes the else branch, so it still writes a
                        // row with operationTypeId 5, sign 0 and quantity 0.
                        if (sign == 1)
                            operationTypeId = 7;
                        else
                            operationTypeId = 5;

                        string insertQuery = StringTable.StringAt462();

                        // Motive, operation type, sign, the constant 1, the good id and the
                        // provider's current-date-time function text are formatted into the
                        // template by position. The date and the absolute quantity are bound as
                        // parameters.
                        provider.ExecuteNonQuery(
                          string.Format(insertQuery,
                            motiveValue,
                            operationTypeId,
                            sign,
                            1,
                            goodIdValue,
                            provider.GetSqlHelper().CurrentDateTimeFunction),

                            new DbParam(StringTable.GetString2(), selectedDate),
                            new DbParam(StringTable.GetString255(), Math.Abs(movementQtyTotal)));
                    }
                }
                else
                {
                    // When clearing, this one date-bound statement takes the place of the per-good
                    // corrections.
                    provider.ExecuteNonQuery(StringTable.GetString256(),
                      new DbParam(StringTable.GetString2(), selectedDate));
                }

                progressIncrement(80);
                displayMessage(Translator.GetString(StringTable.GetString257()));

                // Same pattern as the earlier Format calls: only the table text is passed, so it
                // comes back with doubled braces collapsed.
                provider.ExecuteNonQuery(string.Format(StringTable.GetString258()));

                string companyNo;

                // DocumentNumbersPerLocation chooses which counter template is formatted with the
                // eight operation numbers below.
                if (BusinessDomain.AppConfiguration.DocumentNumbersPerLocation)
                    companyNo = StringTable.GetString259();
                else
                    companyNo = StringTable.GetString260();

                var counters = provider.ExecuteList<ObjectsContainer<int, long>>(string.Format(companyNo, 6, 24, 20, 21, 22, 25, 7, 33));

                foreach (var counter in counters)
                {
                    // TryGetValue leaves abbreviation null for an operation type with no entry,
                    // and string concatenation treats null as empty, so the statement then holds
                    // only the counter value.
                    DataProvider.OperationAbbreviations.TryGetValue((OperationType)counter.Value1, out string abbreviation);
                    provider.ExecuteNonQuery(StringTable.GetString261() + abbreviation + counter.Value2.ToString() + StringTable.GetString262());
                }

                progressIncrement(85);
                displayMessage(Translator.GetString(StringTable.GetString263()));

                progressIncrement(90);
                displayMessage(Translator.GetString(StringTable.GetString264()));

                if (!clearCurrentInventory)
                {
                    string goodColumnNames;

                    // Both templates take the location id as {0}. Rows from the lots template are
                    // matched on five keys below, while the other template's rows are matched on
                    // location and good only.
                    if (BusinessDomain.AppConfiguration.ItemsManagementUseLots)
                        goodColumnNames = StringTable.StringAt463();
                    else
                        goodColumnNames = StringTable.StringAt464();

                    foreach (int location in locations)
                    {
                        progressIncrement(85);
                        List<GoodLotRow> histItemsLocation = provider.ExecuteList<GoodLotRow>(string.Format(goodColumnNames, location),
                          new DbParam(StringTable.GetString2(), selectedDate));
                        foreach (GoodLotRow histItem in histItemsLocation)
                        {
                            GoodLotRow item = null;
                            if (BusinessDomain.AppConfiguration.ItemsManagementUseLots)
                            {
                                // Find returns only the first match. With lots on, a history row
                                // matches when location, good, lot id, lot and incoming price are
                                // all equal, and the price is compared as an exact double.
                                item = totalItems.Find(ix => ix.Location == location && ix.GoodID == histItem.GoodID && ix.LotId == histItem.LotId && ix.Lot == histItem.Lot && ix.PriceIn == histItem.PriceIn);
                            }
                            else
                            {
                                item = totalItems.Find(ix => ix.Location == location && ix.GoodID == histItem.GoodID);
                            }

                            // History rows with no matching stock row are ignored. For a match the
                            // history quantity is subtracted: 12 read earlier minus 5 in history
                            // leaves 7.
                            if (item != null)
                            {
                                item.QttyToDate -= histItem.QttyToDate;
                            }
                        }
                    }

                    progressIncrement(90);
                    displayMessage(Translator.GetString(StringTable.GetString267()));

                    // The adjusted rows, the location ids and both callbacks are passed on
                    // together with the date.
                    A(selectedDate, totalItems, locations, progressIncrement, displayMessage);
                }
                else
                {
                    progressIncrement(95);
                    displayMessage(Translator.GetString(StringTable.GetString268()));
                }
                // This final date-bound statement runs in both branches. Complete is reached only
                // if it and every earlier step return without throwing.
                provider.ExecuteNonQuery(StringTable.StringAt465(), new DbParam(StringTable.GetString2(), selectedDate));

                transaction.Complete();
            }
            catch (Exception ex)
            {
                // Any exception from the transaction steps is logged at Error severity and becomes
                // return code 2 instead of propagating to the caller.
                ErrorHandling.LogException(ex, ErrorSeverity.Error);

                return 2;
            }
            return 0;
        }

        /// <summary>
        /// A positive id takes the in-place path. Zero or a negative id falls through to
        /// ExecuteUpdateStatement with the same parameter list.
        /// </summary>
        public override void ExecuteUpdateById(string collectionEntityName, long id, List<DbParam> parameters)
        {
            if (id > 0)
            {
                StringBuilder assignments = new StringBuilder();

                foreach (var parameter in parameters)
                {
                    // Each parameter adds one assignment that uses its name twice: once as the
                    // column, and once after GetString275 as the placeholder, followed by
                    // GetString145.
                    assignments.Append(StringTable.StringAt466()).Append(parameter.ParameterName).Append(StringTable.StringAt467())
                      .Append(StringTable.GetString275()).Append(parameter.ParameterName).Append(StringTable.GetString145());
                }

                // Removes the final character appended by the last iteration. This needs at least
                // one parameter, because Remove(-1, 1) on an empty builder throws
                // ArgumentOutOfRangeException.
                assignments = assignments.Remove(assignments.Length - 1, 1);

                string query = StringTable.GetString281() + collectionEntityName + StringTable.GetString282() + assignments.ToString() +
                  StringTable.GetString283() + id.ToString();

                // The id is written into the text as a number, and the whole parameter list is
                // bound by name.
                provider.ExecuteNonQuery(query, parameters.ToArray());
            }
            else
            {
                ExecuteUpdateStatement(collectionEntityName, parameters);
            }
        }

        /// <summary>
        /// Builds two parallel lists, names and placeholders, from the parameters, skipping any
        /// whose lower-cased name equals StringAt468. A skipped parameter is still included in the
        /// array passed for binding.
        /// </summary>
        public override void ExecuteUpdateStatement(string collectionEntityName, List<DbParam> parameters)
        {
            StringBuilder names = new StringBuilder();
            StringBuilder values = new StringBuilder();

            foreach (var parameter in parameters)
            {
                // ToLower uses the current culture, so this comparison follows that culture's
                // casing rules.
                if (!parameter.ParameterName.ToLower().Equals(StringTable.StringAt468()))
                {
                    names.Append(StringTable.StringAt466()).Append(parameter.ParameterName).Append(StringTable.StringAt469());
                    values.Append(StringTable.GetString275()).Append(parameter.ParameterName).Append(StringTable.GetString145());
                }
            }

            // Each trim drops the last appended character, so at least one parameter must survive
            // the filter above for Remove to succeed.
            names = names.Remove(names.Length - 1, 1);
            values = values.Remove(values.Length - 1, 1);

            string queryStatement = StringTable.GetString276() + collectionEntityName + StringTable.GetString277() + names.ToString() +
              StringTable.GetString278() + values.ToString() + StringTable.GetString279();

            provider.ExecuteNonQuery(queryStatement, parameters.ToArray());
        }

        /// <summary>
        /// Chooses the query by BusinessDomain.AppConfiguration.Mode24Hours rather than
        /// DataHelper.Is24HoursMode, and runs it on BusinessDomain.DataAccessProvider rather than
        /// the provider member. from and to are bound as two named parameters.
        /// </summary>
        public override List<DateTime> GetDateRangeValues(DateTime from, DateTime to)
        {
            if (BusinessDomain.AppConfiguration.Mode24Hours)
                return BusinessDomain.DataAccessProvider.ExecuteList<DateTime>(StringTable.StringAt470(),
                  new DbParam(StringTable.GetString311(), from), new DbParam(StringTable.GetString312(), to));
            else
                return BusinessDomain.DataAccessProvider.ExecuteList<DateTime>(StringTable.StringAt471(),
                  new DbParam(StringTable.GetString311(), from), new DbParam(StringTable.GetString312(), to));
        }

        /// <summary>
        /// Same eight arguments in the same order as CreateFormattedLazyModel, applied to
        /// StringAt472.
        /// </summary>
        public override LazyListModel<T> CreateStockLotModel<T>(DataQuery dataQuery)
        {
            string query =
            string.Format(StringTable.StringAt472(),
              StringTable.GetString23(),
              fieldsTable.GetFieldAlias(DataField.LocationID),
              fieldsTable.GetFieldAlias(DataField.GoodID),
              fieldsTable.GetFieldAlias(DataField.PriceIn),
              fieldsTable.GetFieldAlias(DataField.LotId),
              fieldsTable.GetFieldAlias(DataField.Lot),
              fieldsTable.GetFieldAlias(DataField.QttyToDate),
              fieldsTable.GetFieldAlias(DataField.Value));

            return provider.ExecuteDataQuery<T>(dataQuery, query);
        }

        /// <summary>
        /// Takes eleven format arguments: the LocationName, GoodName and GoodCode aliases sit
        /// between PriceIn and LotId, so StringAt473's placeholders {4} to {6} refer to them.
        /// </summary>
        public override LazyListModel<T> CreateStockItemModel<T>(DataQuery dataQuery)
        {
            string query =
            string.Format(StringTable.StringAt473(),
              StringTable.GetString23(),
              fieldsTable.GetFieldAlias(DataField.LocationID),
              fieldsTable.GetFieldAlias(DataField.GoodID),
              fieldsTable.GetFieldAlias(DataField.PriceIn),
              fieldsTable.GetFieldAlias(DataField.LocationName),
              fieldsTable.GetFieldAlias(DataField.GoodName),
              fieldsTable.GetFieldAlias(DataField.GoodCode),
              fieldsTable.GetFieldAlias(DataField.LotId),
              fieldsTable.GetFieldAlias(DataField.Lot),
              fieldsTable.GetFieldAlias(DataField.QttyToDate),
              fieldsTable.GetFieldAlias(DataField.Value));

            return provider.ExecuteDataQuery<T>(dataQuery, query);
        }

        /// <summary>
        /// Uses the eight-argument order shared with CreateFormattedLazyModel, formatted into
        /// StringAt474.
        /// </summary>
        public override LazyListModel<T> CreateMovementModel<T>(DataQuery dataQuery)
        {
            string query =
            string.Format(StringTable.StringAt474(),
              StringTable.GetString23(),
              fieldsTable.GetFieldAlias(DataField.LocationID),
              fieldsTable.GetFieldAlias(DataField.GoodID),
              fieldsTable.GetFieldAlias(DataField.PriceIn),
              fieldsTable.GetFieldAlias(DataField.LotId),
              fieldsTable.GetFieldAlias(DataField.Lot),
              fieldsTable.GetFieldAlias(DataField.QttyToDate),
              fieldsTable.GetFieldAlias(DataField.Value));

            return provider.ExecuteDataQuery<T>(dataQuery, query);
        }

        /// <summary>
        /// Same eleven-argument order as CreateStockItemModel, formatted into StringAt475.
        /// </summary>
        public override LazyListModel<T> CreateDocumentModel<T>(DataQuery dataQuery)
        {
            string query =
            string.Format(StringTable.StringAt475(),
              StringTable.GetString23(),
              fieldsTable.GetFieldAlias(DataField.LocationID),
              fieldsTable.GetFieldAlias(DataField.GoodID),
              fieldsTable.GetFieldAlias(DataField.PriceIn),
              fieldsTable.GetFieldAlias(DataField.LocationName),
              fieldsTable.GetFieldAlias(DataField.GoodName),
              fieldsTable.GetFieldAlias(DataField.GoodCode),
              fieldsTable.GetFieldAlias(DataField.LotId),
              fieldsTable.GetFieldAlias(DataField.Lot),
              fieldsTable.GetFieldAlias(DataField.QttyToDate),
              fieldsTable.GetFieldAlias(DataField.Value));

            return provider.ExecuteDataQuery<T>(dataQuery, query);
        }

        /// <summary>
        /// Uses the eight-argument order again, with StringAt476 as the template.
        /// </summary>
        public override LazyListModel<T> CreateLocationModel<T>(DataQuery dataQuery)
        {
            string query =
            string.Format(StringTable.StringAt476(),
              StringTable.GetString23(),
              fieldsTable.GetFieldAlias(DataField.LocationID),
              fieldsTable.GetFieldAlias(DataField.GoodID),
              fieldsTable.GetFieldAlias(DataField.PriceIn),
              fieldsTable.GetFieldAlias(DataField.LotId),
              fieldsTable.GetFieldAlias(DataField.Lot),
              fieldsTable.GetFieldAlias(DataField.QttyToDate),
              fieldsTable.GetFieldAlias(DataField.Value));

            return provider.ExecuteDataQuery<T>(dataQuery, query);
        }

        /// <summary>
        /// Updates the record when it already exists, otherwise inserts it and stores the new id on the object.
        /// </summary>
        public override void SaveEntity(object o)
        {
            // One SqlHelper instance serves the probe, the update and the insert. All three
            // therefore bind the same sqlHelper.Parameters, which come from AddObject plus the
            // timestamp field added next.
            SqlHelper sqlHelper = provider.GetSqlHelper();

            sqlHelper.AddObject(o);

            sqlHelper.TimeStamps.Add(new DbField(StringTable.GetString161()));

            long currId = provider.ExecuteScalar<long>(StringTable.StringAt440(), sqlHelper.Parameters);

            // Only a probe result of exactly 1 takes the update path, and 0 or any other value
            // leads to the insert. Either statement must affect exactly one row, or an exception
            // carrying the translated message is thrown.
            if (currId == 1)
            {
                if (provider.ExecuteNonQuery(StringTable.StringAt441() + sqlHelper.GetSetStatement((DbField)StringTable.StringAt442()) +
                    StringTable.StringAt443(), sqlHelper.Parameters) != 1)

                    throw new Exception(Translator.GetString(StringTable.StringAt444()));
            }
            else
            {
                if (provider.ExecuteNonQuery(StringTable.StringAt445() +
                    sqlHelper.GetColumnsAndValuesStatement((DbField)StringTable.StringAt442()), sqlHelper.Parameters) != 1)

                    throw new Exception(Translator.GetString(StringTable.StringAt444()));

                // The new id comes from a separate scalar query run right after the insert on the
                // same provider, and SetObjectValue writes it into the ID field.
                long id = provider.ExecuteScalar<long>(StringTable.StringAt477());

                sqlHelper.SetObjectValue(DataField.ID, id);
            }
        }

        /// <summary>
        /// Uses the eight-argument order with StringAt478, the same positions as the other lazy
        /// models.
        /// </summary>
        public override LazyListModel<T> CreateDetailModel<T>(DataQuery dataQuery)
        {
            string query =
            string.Format(StringTable.StringAt478(),
              StringTable.GetString23(),
              fieldsTable.GetFieldAlias(DataField.LocationID),
              fieldsTable.GetFieldAlias(DataField.GoodID),
              fieldsTable.GetFieldAlias(DataField.PriceIn),
              fieldsTable.GetFieldAlias(DataField.LotId),
              fieldsTable.GetFieldAlias(DataField.Lot),
              fieldsTable.GetFieldAlias(DataField.QttyToDate),
              fieldsTable.GetFieldAlias(DataField.Value));

            return provider.ExecuteDataQuery<T>(dataQuery, query);
        }
    }
}
