/*
 * Runs cloud synchronization as a sequence of named stages, guarded by a process-wide semaphore so
 * that only one run proceeds at a time. Each run starts a static report with its stage keys, and
 * subscribers receive snapshots of that report. Every authorized HTTP call goes through a token
 * layer, which logs in when needed, renews the token after twelve hours and retries once on a 401.
 * The reservation stage exports local rows and posts them, then merges the server's reply with
 * saved state. It pushes and imports the differences and saves the new state only after both steps
 * succeed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AxisService.SyncApi;
using App.Text;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using System.Linq;

namespace App.Export
{
    public partial class CloudSyncClient
    {
        private string apiURL;
        private HttpClient httpClient;
        /// <summary>
        /// Any of the three callbacks may be null; the log callback is invoked with a null check.
        /// </summary>
        protected Action<string> AddLogMessage;
        protected DataTable currentDatatable;
        protected double currentProgressBar;
        protected long currentProgressRow;
        protected bool isErrorState;
        protected Action<double> Progress;
        protected Action<string> ShowAlertMessage;
        /// <summary>
        /// Null means no login has happened yet or the last login attempt failed.
        /// </summary>
        private AuthToken tokenResponse;

        /// <summary>
        /// Static, so handlers see runs from every instance; they receive a snapshot, which is null
        /// when no report has been started.
        /// </summary>
        public static event Action<SyncReport> ReportChanged;

        /// <summary>
        /// Shared by all instances; SyncGate keeps two runs from replacing it at the same time.
        /// </summary>
        private static SyncReport report;
        /// <summary>
        /// When this is null, AddStageWarning drops warnings, and SyncResvAsync dereferences it on
        /// a 404.
        /// </summary>
        private static SyncStage currentStage;
        private const int MaxWarningsPerStage = 200;
        private const int HorasDeRevisionDeTickets = 168;
        private const int MaximoDeTicketsPorPregunta = 5000;
        /// <summary>
        /// Returns a copy, so callers cannot change the live report; it is null before the first
        /// run.
        /// </summary>
        public static SyncReport CurrentReport => report?.Snapshot();

        /// <summary>
        /// The snapshot is taken once per call, and exceptions thrown by handlers are logged so
        /// that a faulty subscriber cannot abort a sync.
        /// </summary>
        private static void NotifyReportChanged()
        {
            SyncReport snapshot = report?.Snapshot();
            try
            {
                ReportChanged?.Invoke(snapshot);
            }
            catch (Exception ex)
            {
                Warehouse.Business.ErrorHandling.LogException(ex, Warehouse.Business.ErrorSeverity.Medium);
            }
        }

        /// <summary>
        /// Returns true only when every stage completes; an exception still propagates, but only
        /// after the report is finished and subscribers are notified.
        /// </summary>
        private async Task<bool> RunStagesAsync(bool automatic, Func<Task> stages, params string[] keys)
        {
            report = SyncReport.Start(automatic, keys);
            NotifyReportChanged();
            try
            {
                await stages();
                return true;
            }
            finally
            {
                report.FinishStages();
                report.Finish();
                NotifyReportChanged();
            }
        }

        /// <summary>
        /// Copies the stage into a local first, so the null check and the lock use the same object
        /// even if currentStage changes meanwhile.
        /// </summary>
        private static void AddStageWarning(string warning)
        {
            SyncStage stage = currentStage;
            if (stage == null)
            {
                return;
            }
            lock (stage)
            {
                // With the cap at 200, warnings 1 to 200 are stored, attempt 201 stores one
                // translated marker instead, and later attempts add nothing, so a stage holds at
                // most 201 entries.
                if (stage.Warnings.Count < MaxWarningsPerStage)
                {
                    stage.Warnings.Add(warning);
                }
                else if (stage.Warnings.Count == MaxWarningsPerStage)
                {
                    stage.Warnings.Add(Warehouse.Business.Translator.GetString(StringTable.GetString190()));
                }
            }
        }

        /// <summary>
        /// Returns the length of the array stored under one top-level property. It returns 0 for
        /// blank input, a missing or non-array property, or JSON that does not parse as an object;
        /// a root array also throws JsonException here.
        /// </summary>
        private static int CountResults(string json)
        {
            try
            {
                return !string.IsNullOrWhiteSpace(json)
                    ? (JObject.Parse(json)[StringTable.GetString191()] as JArray)?.Count ?? 0
                    : 0;
            }
            catch (JsonException)
            {
                return 0;
            }
        }

        private static string FormatResultCount(string json)
        {
            return string.Format(Warehouse.Business.Translator.GetString(StringTable.GetString192()), CountResults(json));
        }

        /// <summary>
        /// These request parameter names are read from the string table once, when the type
        /// initializes.
        /// </summary>
        public static string PARAM_METHOD = StringTable.GetString208();
        public static string PARAM_METHOD_POS = StringTable.GetString209();
        public static string PARAM_METHOD_GET = StringTable.GetString210();
        public static string PARAM_LAST_IMPORT_DATETIME_CLOUD = StringTable.GetString211();

        /// <summary>
        /// WaitAsync(0) does not wait: if another run holds the gate, this logs and returns false
        /// at once, without running the sync.
        /// </summary>
        private async Task<bool> RunGatedAsync(Func<Task<bool>> sync)
        {
            if (!await SyncGate.WaitAsync(0))
            {
                string message = Warehouse.Business.Translator.GetString(StringTable.GetString514());
                AddLogMessage?.Invoke(message + StringTable.GetString80());
                ApplicationLogEntry.AddNew(StringTable.GetString549());
                return false;
            }

            try
            {
                return await sync();
            }
            finally
            {
                // Reached only after the gate was acquired, so each release matches exactly one
                // successful wait.
                SyncGate.Release();
            }
        }

        public CloudSyncClient(Action<double> progress, Action<string> addLogMessage,
            Action<string> showAlertMessage)
        {
            Progress = progress;
            AddLogMessage = addLogMessage;
            ShowAlertMessage = showAlertMessage;
            // The cloud URL comes from the export/import configuration, and the client gets a
            // 600-second timeout plus two default headers.
            apiURL = Warehouse.Business.BusinessDomain.GetExportImportConfig().UrlCloud;
            httpClient = Warehouse.Business.CloudHttp.CreateClient(apiURL, TimeSpan.FromSeconds(600));
            httpClient.DefaultRequestHeaders.Add(StringTable.GetString193(), StringTable.GetString194());
            httpClient.DefaultRequestHeaders.Add(StringTable.GetString195(), StringTable.GetString196());
        }

        /// <summary>
        /// A null or empty URL is ignored. Otherwise the client is rebuilt with the same timeout
        /// and headers, but the current token is kept and reused until it ages out or the server
        /// answers 401.
        /// </summary>
        public void ChangeApiUrl(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                apiURL = url;
                httpClient = Warehouse.Business.CloudHttp.CreateClient(apiURL, TimeSpan.FromSeconds(600));
                httpClient.DefaultRequestHeaders.Add(StringTable.GetString193(), StringTable.GetString194());
                httpClient.DefaultRequestHeaders.Add(StringTable.GetString195(), StringTable.GetString196());
            }
        }

        /// <summary>
        /// Only the number decimal separator changes, and only on the calling thread.
        /// </summary>
        public static void UseInvariantDecimalPoint()
        {
            // Clone the culture so the shared CurrentCulture instance is not mutated.
            var culture = (System.Globalization.CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = StringTable.GetString197();
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }

        /// <summary>
        /// Set in UTC only after a login response is deserialized; EnsureTokenAsync compares it
        /// against TokenRenewalAge.
        /// </summary>
        private DateTime tokenObtainedAt = DateTime.MinValue;

        /// <summary>
        /// Posts the configured user and password as JSON. A non-2xx status or any other failure
        /// clears the token and rethrows. A response without a usable token does not throw;
        /// HasToken just stays false.
        /// </summary>
        private async Task<AuthToken> RequestTokenAsync()
        {
            try
            {
                StringContent content = new(
                    JsonConvert.SerializeObject(
                        new LoginCredentials { User = Warehouse.Business.BusinessDomain.GetExportImportConfig().UrlCloudUser, Password = Warehouse.Business.BusinessDomain.GetExportImportConfig().UrlCloudPassword }),
                    Encoding.UTF8, StringTable.GetString194());
                HttpResponseMessage response = await httpClient.PostAsync(StringTable.GetString522(), content);
                response.EnsureSuccessStatusCode();
                string body = await response.Content.ReadAsStringAsync();
                tokenResponse = JsonConvert.DeserializeObject<AuthToken>(body);
                tokenObtainedAt = DateTime.UtcNow;
                return tokenResponse;
            }
            catch (Exception)
            {
                tokenResponse = null;
                throw;
            }
        }

        private bool HasToken => tokenResponse != null && !string.IsNullOrEmpty(tokenResponse.Token);

        // Refresh the token well before it could expire.
        private static readonly TimeSpan TokenRenewalAge = TimeSpan.FromHours(12);
        /// <summary>
        /// Static with a count of one, so only one sync runs at a time across all instances.
        /// </summary>
        private static readonly SemaphoreSlim SyncGate = new SemaphoreSlim(1, 1);

        /// <summary>
        /// A token obtained at 08:00 UTC is reused at 20:00, because exactly twelve hours still
        /// passes the check, and it is renewed at 20:01. Returns false if login yields no token and
        /// throws if the login request fails.
        /// </summary>
        private async Task<bool> EnsureTokenAsync()
        {
            if (HasToken && DateTime.UtcNow - tokenObtainedAt <= TokenRenewalAge)
            {
                return true;
            }
            tokenResponse = null;
            await RequestTokenAsync();
            return HasToken;
        }

        // Sends with the current token and retries once with a fresh token on 401.
        private async Task<HttpResponseMessage> SendAuthorizedAsync(Func<HttpRequestMessage> buildRequest)
        {
            // Without a token, the request is never built.
            if (!await EnsureTokenAsync())
            {
                throw new Exception(Warehouse.Business.Translator.GetString(StringTable.GetString521()));
            }

            // A factory is passed instead of a request because an HttpRequestMessage cannot be
            // sent twice, so the retry needs a fresh one.
            HttpResponseMessage response = await SendWithTokenAsync(buildRequest);
            // Only 401 triggers a retry; every other status, including errors, goes back to the
            // caller unchanged.
            if (response.StatusCode != HttpStatusCode.Unauthorized)
            {
                return response;
            }

            // The rejected response is disposed, and the stale token is cleared so that a failed
            // login leaves HasToken false.
            response.Dispose();
            tokenResponse = null;
            await RequestTokenAsync();
            if (!HasToken)
            {
                throw new Exception(Warehouse.Business.Translator.GetString(StringTable.GetString521()));
            }

            // A second 401 is returned as is, with no further retry.
            return await SendWithTokenAsync(buildRequest);
        }

        /// <summary>
        /// Callers must ensure that tokenResponse is non-null; this method does not check.
        /// </summary>
        private Task<HttpResponseMessage> SendWithTokenAsync(Func<HttpRequestMessage> buildRequest)
        {
            HttpRequestMessage request = buildRequest();
            request.Headers.Authorization = new AuthenticationHeaderValue(StringTable.GetString198(), tokenResponse.Token);
            return httpClient.SendAsync(request);
        }

        private Task<HttpResponseMessage> GetAsync(string url)
        {
            return SendAuthorizedAsync(() => new HttpRequestMessage(HttpMethod.Get, url));
        }

        private Task<HttpResponseMessage> PostJsonAsync(string url, string json)
        {
            return SendAuthorizedAsync(() => new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(json, Encoding.UTF8, StringTable.GetString194())
            });
        }

        /// <summary>
        /// The caller supplies bytes that are already compressed. Only the content wrapper is
        /// rebuilt on a retry, so the same byte array is sent both times.
        /// </summary>
        private Task<HttpResponseMessage> PostGzipAsync(string url, byte[] gzippedJson)
        {
            return SendAuthorizedAsync(() =>
            {
                ByteArrayContent content = new(gzippedJson);
                content.Headers.ContentType = new MediaTypeHeaderValue(StringTable.GetString194());
                content.Headers.ContentEncoding.Add(StringTable.GetString520());
                return new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            });
        }

        public Task<bool> SynchronizeAsync()
        {
            return RunGatedAsync(RunImportStages);
        }

        /// <summary>
        /// Serves as the first stage, so a failed login throws there before any export stage is
        /// reached.
        /// </summary>
        private async Task<string> GetApiUrlAsync()
        {
            if (!await EnsureTokenAsync())
            {
                throw new Exception(Warehouse.Business.Translator.GetString(StringTable.GetString521()));
            }
            return apiURL;
        }

        /// <summary>
        /// The key list matches the stage names in the order they run, with automatic fixed to
        /// false.
        /// </summary>
        private Task<bool> RunImportStages()
        {
            return RunStagesAsync(false, async delegate
            {
                await RunStageAsync(StringTable.GetString212(), async () => await GetApiUrlAsync());
                await RunStageAsync(StringTable.GetString213(), async () => await ExportLocalAsync());
                await RunStageAsync(StringTable.GetString214(), async () => await ExportLocationsAsync());
                await RunStageAsync(StringTable.GetString215(), async () => await ExportClassesAsync());
            }, StringTable.GetString212(), StringTable.GetString213(), StringTable.GetString214(), StringTable.GetString215());
        }

        /// <summary>
        /// The keys passed after the delegate list every stage in execution order, so the report
        /// can show them all before they run.
        /// </summary>
        public async Task<bool> SyncAsync(bool automatic = false)
        {
            return await RunGatedAsync(() => RunStagesAsync(automatic, async delegate
            {
                await RunStageAsync(StringTable.GetString212(), async () => await GetApiUrlAsync());
                await RunStageAsync(StringTable.GetString252(), async () => await ExportPassesAsync(false));
                await RunStageAsync(StringTable.GetString373(), async () => await ExportDataAsync(false));
                await RunStageAsync(StringTable.GetString374(), async () => await ExportResvAsync(false));
                await RunStageAsync(StringTable.GetString213(), async () => await ExportGzipAsync(false, true));
                await RunStageAsync(StringTable.GetString248(), async () => await ExportBookingsAsync());
                await RunStageAsync(StringTable.GetString251(), async () => await ExportCheckinsAsync(false));
                await RunStageAsync(StringTable.GetString375(), async () => await SyncResvAsync(), false);
                await RunStageAsync(StringTable.GetString254(), async () => await ExportMembersAsync());
                await RunStageAsync(StringTable.GetString215(), async () => await ExportUsersAsync());
            }, StringTable.GetString212(), StringTable.GetString252(), StringTable.GetString373(), StringTable.GetString374(), StringTable.GetString213(), StringTable.GetString248(), StringTable.GetString251(), StringTable.GetString375(), StringTable.GetString254(), StringTable.GetString215()));
        }

        /// <summary>
        /// Uses the opposite flag pair from the gzip stage in SyncAsync, which passes false, true.
        /// </summary>
        private Task<string> ExportLocalAsync()
        {
            return ExportGzipAsync(true, false);
        }

        /// <summary>
        /// Local rows are exported relative to tomorrow's date.
        /// </summary>
        private async Task<string> SyncResvAsync()
        {
            DateTime tomorrow = DateTime.Today.AddDays(1);

            ResvSyncPackage local = ResvSync.Export(tomorrow);
            HttpResponseMessage exportResponse = await PostJsonAsync(StringTable.GetString564(), ResvSync.ExportRequestJson(local));
            // A 404 marks the current stage Skipped and returns a message instead of throwing.
            if (exportResponse.StatusCode == HttpStatusCode.NotFound)
            {
                // Endpoint missing on the server: the stage is skipped.
                currentStage.State = JobStatus.Skipped;
                return Warehouse.Business.Translator.GetString(StringTable.GetString565());
            }
            // Any other failure status throws, with the response body as the message.
            if (!exportResponse.IsSuccessStatusCode)
            {
                throw new Exception(await exportResponse.Content.ReadAsStringAsync());
            }

            string remoteJson = await exportResponse.Content.ReadAsStringAsync();
            // A body that deserializes to null becomes an empty package, so the checks and merge
            // below never receive null.
            ResvSyncPackage remote = JsonConvert.DeserializeObject<ResvSyncPackage>(remoteJson)
                                     ?? new ResvSyncPackage();
            // When both sides are empty, no merge happens and the saved state is left untouched.
            if (remote.IsEmpty && local.IsEmpty)
            {
                return Warehouse.Business.Translator.GetString(StringTable.GetString566());
            }

            // The merge compares local and remote rows against the last saved state and yields
            // rows to push, rows to apply and a new state.
            var merge = ResvSync.Merge(local, remote, ResvSyncState.Load());
            if (!merge.ToPush.IsEmpty)
            {
                HttpResponseMessage pushResponse = await PostJsonAsync(StringTable.GetString567(), JsonConvert.SerializeObject(merge.ToPush));
                if (!pushResponse.IsSuccessStatusCode)
                {
                    string errorBody = await pushResponse.Content.ReadAsStringAsync();
                    throw new Exception(errorBody);
                }

                ResvSyncPackage pushed = JsonConvert.DeserializeObject<ResvSyncPackage>(
                    await pushResponse.Content.ReadAsStringAsync());
                // A null reply or a null skip list yields no iterations, and Forget below may then
                // receive null keys.
                foreach (string skipped in pushed?.Skipped ?? new List<string>())
                {
                    ApplicationLogEntry.AddNew(StringTable.GetString568() + skipped);
                    AddStageWarning(Warehouse.Business.Translator.GetString(StringTable.GetString569()) + StringTable.GetString108() + skipped);
                }
                merge.Forget(pushed?.SkippedKeys);
            }

            // Unlike the push reply, the skip list here is used without a null check.
            ResvSyncPackage imported = ResvSync.ImportWithReport(merge.ToApply);
            foreach (string skipped in imported.Skipped)
            {
                ApplicationLogEntry.AddNew(StringTable.GetString570() + skipped);
                AddStageWarning(Warehouse.Business.Translator.GetString(StringTable.GetString571()) + StringTable.GetString108() + skipped);
            }
            merge.Forget(imported.SkippedKeys);
            // The state is saved last, so an exception anywhere above leaves the previous saved
            // state in place for the next run.
            merge.NewState.Save();

            // The first placeholder gets the applied row count and the second the pushed row
            // count.
            return string.Format(Warehouse.Business.Translator.GetString(StringTable.GetString562()), CountRows(merge.ToApply), CountRows(merge.ToPush));
        }

        /// <summary>
        /// Sums fifteen collection counts in a checked context, so overflow throws instead of
        /// wrapping; three resources plus two bookings with everything else empty gives 5.
        /// </summary>
        private static int CountRows(ResvSyncPackage package)
        {
            return checked(package.Resources.Count + package.Schedules.Count + package.Memberships.Count
                + package.Passes.Count + package.Bookings.Count + package.FolioCharges.Count
                + package.Checkins.Count + package.DeletedSchedules.Count + package.DeletedFolioCharges.Count
                + package.Equipment.Count + package.Exercises.Count + package.MemberPhotos.Count
                + package.Programs.Count + package.DeletedPrograms.Count + package.WorkoutLogs.Count);
        }
    }
}
