/*
 * Manages one session with a remote WCF service. It reads server and logon settings from app
 * preferences and logs on, or connects in project mode without credentials, running the blocking
 * client calls on worker threads. It keeps the session token, and a background thread pings the
 * session every 15 minutes until the connection is closed. Callers reach the service through
 * DwConnectClient(), which logs on lazily, and through doAppDataRequest, which sends a
 * JSON-serialized request with the token and deserializes the reply. A scan profile id in a static
 * field is sent before the first profile-dependent request. On a session-invalid fault the
 * connection is closed and, once the user confirms, the call is repeated once.
 */
namespace BELMEZA.Scan.DwWcf
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using System.Threading;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using BELMEZA.Scan;
    using BELMEZA.Scan.Common;
    using BELMEZA.Scan.Communication;
    using BELMEZA.Scan.Interfaces;
    using BELMEZA.Scan.PageModels;
    using Belmeza.WcfService;
    using FreshMvvm;
    using FreshMvvm.Popups;
    using Microsoft.AppCenter.Crashes;
    using Newtonsoft.Json;
    using Plugin.Permissions.Abstractions;
    using Xamarin.Essentials;

    public class cDwWcf : IDisposable, IDwWcf
    {
        /// <summary>
        /// Sentinel password compared in logon(url, user, password) and replaced there with an
        /// empty string. An account without a password can therefore be stored with a non-empty
        /// value, which matters because getCredentials treats an empty stored password as missing
        /// and shows the logon popup.
        /// </summary>
        public const string NOPASS = "<ohne passwort>";

        /// <summary>
        /// Resolved lazily by initIOC, together with _audio and _enableBeep. A null value here is
        /// what tells initIOC that resolution has not run yet.
        /// </summary>
        private IDwUserDialogs _userDialogs = null;
        private IAudio _audio = null;
        /// <summary>
        /// Holds a live client only after a successful logon or project connect, and
        /// closeConnection sets it back to null. Many methods test it to decide whether a session
        /// exists.
        /// </summary>
        private DwConnectClient _dwConnectClient = null;
        private bool _enableBeep = false;
        /// <summary>
        /// Wakes the keep-alive thread: closeConnection sets it to end that thread's loop, and the
        /// thread clears the field itself when it finishes.
        /// </summary>
        private AutoResetEvent _areKeepAlive = null;
        /// <summary>
        /// Records whether OnValidateCertificate is attached to the process-wide
        /// ServicePointManager callback, so initSkipCertificateCheck adds or removes it at most
        /// once.
        /// </summary>
        private bool _ServerCertificateValidationCallbackSet = false;
        /// <summary>
        /// Cached user name and stored password used by logon(). When both are null, getCredentials
        /// reads them again from preferences.
        /// </summary>
        private (string userName, string passwordEncrypted) _wcfCredentials = (null, null);
        public string SessionToken { get; set; }

        /// <summary>
        /// Static, so the last profile sent to the server is shared by every instance. A value of 0
        /// means no profile has been sent, and profile-checked requests will send one first.
        /// </summary>
        private static int _scanProfileId = 0;

        public cDwWcf()
        {
        }

        public void Dispose()
        {
            // Only the session is ended here; the resolved dialog and audio services are kept.
            closeConnection();
        }

        public string whoIs
        {
            get
            {
                // Produces "server: user". The user part is empty when no credentials are cached,
                // as in project mode.
                return Preferences.Get("WcfServerName", null, "BELMEZA.scan") + ": " + _wcfCredentials.userName;
            }
        }

        /// <summary>
        /// The null check on _userDialogs also gates reading the beep preference, so a later change
        /// to soundMsgPC is not picked up by an instance that is already initialized.
        /// </summary>
        private void initIOC()
        {
            if (_userDialogs == null)
            {
                _userDialogs = FreshIOC.Container.Resolve<IDwUserDialogs>();
                _audio = FreshIOC.Container.Resolve<IAudio>();
                _enableBeep = Preferences.Get("soundMsgPC", true, "BELMEZA.scan");
            }
        }

        /// <summary>
        /// Returns whether a logon can proceed. Project mode needs no credentials, cached
        /// credentials are reused, and otherwise preferences are read. When a server is set but no
        /// password is stored, the logon popup is pushed and its close result is returned, without
        /// filling _wcfCredentials here. A missing server name alerts the user and returns false.
        /// </summary>
        public async Task<bool> getCredentials(FreshBasePageModel pageModel)
        {

            initIOC();

            if (Preferences.Get("WcfDwProject", false, "BELMEZA.scan"))
            {
                _wcfCredentials = (null, null);
                return true;
            }

            if (_wcfCredentials.userName != null && _wcfCredentials.passwordEncrypted != null)
            {
                return true;
            }

            if (string.IsNullOrEmpty(Preferences.Get("WcfServerName", null, "BELMEZA.scan")))
            {
                _wcfCredentials = (null, null);
                await _userDialogs.AlertAsync(rscMessages.specifyDwWcfServer);
                return false;
            }

            bool useHttps = Preferences.Get("WcfUseHttps", true, "BELMEZA.scan");

            string userName = Preferences.Get("WcfUserName", null, "BELMEZA.scan");
            string passwordEncrypted = Preferences.Get("WcfPassword", null, "BELMEZA.scan");

            if (string.IsNullOrEmpty(passwordEncrypted))
            {
                // The user name read above is discarded on this path; the popup supplies the
                // credentials.
                var page = await pageModel.CoreMethods.PushPopupPageModel<LogonPageModel>();
                return await page.PopupClosedTask;
            }
            else
            {
                _wcfCredentials.userName = userName;
                _wcfCredentials.passwordEncrypted = passwordEncrypted;
                return true;
            }
        }

        public void resetCredentials()
        {
            // The session is ended first so that the next getCredentials and logon start from
            // preferences again.
            closeConnection();
            _wcfCredentials = (null, null);
        }

        public async Task<bool> tryConnect(string userName, string password)
        {
            try
            {
                // logon() reads _wcfCredentials rather than parameters, so the values must be
                // stored before it runs. They stay stored even when the logon fails.
                _wcfCredentials = (userName, password);
                closeConnection();
                await logon();
                return _dwConnectClient != null;
            }
            catch (Exception excp)
            {
                // Any failure, including a DwWcfException from logon, is shown to the user and
                // reported as false instead of being thrown.
                await _userDialogs.AlertAsync(excp.Message, rscMessages.ConnectionError);
                return false;
            }
        }

        public void closeConnection()
        {
            // The keep-alive thread is signalled first so it leaves its wait loop rather than
            // pinging a session that is about to be logged off.
            _areKeepAlive?.Set();

            if (_dwConnectClient != null)
            {
                try
                {
                    if (_dwConnectClient != null && SessionToken != null)
                    {
                        initIOC();

                        // Client and token are copied into locals because the finally block clears
                        // the fields before the fire-and-forget Logoff runs on the thread pool.
                        // Any error from Logoff is not observed here.
                        var dwConnectClient = _dwConnectClient;
                        var sessionToken = SessionToken;
                        Task.Run(() =>
                        {
                            dwConnectClient.Logoff(sessionToken);
                        });
                    }
                }
                catch
                {
                }
                finally
                {
                    // Cleared even when the logoff scheduling throws, so the next
                    // DwConnectClient() call always performs a fresh logon.
                    _dwConnectClient = null;
                    SessionToken = null;
                }
            }
        }

        /// <summary>
        /// Lazy accessor. A DwWcfException from logon propagates to the caller, and the result is
        /// null if logon finishes without creating a client.
        /// </summary>
        public async Task<DwConnectClient> DwConnectClient()
        {
            if (_dwConnectClient == null)
            {
                await logon();
            }
            return _dwConnectClient;
        }

        /// <summary>
        /// Runs on its own thread, started by logon() after a credentialed logon. WaitOne returns
        /// false on each 15-minute timeout, so the loop pings the current session until the event
        /// is set. Ping failures are ignored.
        /// </summary>
        private void keepAlive()
        {
            // The local copy lets this thread dispose its own event even if a later logon has
            // already put a newer event into the field.
            var areKeepAlive = _areKeepAlive = new AutoResetEvent(false);
            while (!areKeepAlive.WaitOne(TimeSpan.FromMinutes(15.0)))
            {
                if (_dwConnectClient != null)
                {
                    try
                    {
                        _dwConnectClient.Ping(SessionToken);
                    }
                    catch
                    {
                    }
                }
            }
            areKeepAlive.Dispose();
            // Clears the field only if it still holds this thread's event, so the event of a newer
            // keep-alive thread is not lost.
            Interlocked.CompareExchange(ref _areKeepAlive, null, areKeepAlive);
        }

        public async Task<bool> setScanProfile()
        {
            // returns true if ScanProfile is set (again)

            bool ret = false;
            // The profile is sent only when the stored id differs from the one last sent. For
            // example, stored 5 with 3 sent gives true, while stored 5 with 0 sent gives false,
            // because there was no previous profile to replace.
            int profileId = Preferences.Get("ScanProfileId", 0, "BELMEZA.scan");
            if (profileId != _scanProfileId)
            {
                string deviceName = null;
                // The loading indicator is hidden at the end only if this method caused it. A
                // progress dialog that the caller already showed stays open.
                bool doHide = !this._userDialogs.ProgressDialogIsShowing;
                try
                {
                    deviceName = FreshIOC.Container.Resolve<IDwSecurity>().DeviceId;

                    this._userDialogs.ShowLoading(rscMessages.BT_btCommunication);

                    var setScanProfile = new BTSSetScanProfile() { profileId = profileId, deviceName = deviceName };
                    // checkScanProfile is false so doAppDataRequest does not call back into
                    // setScanProfile and recurse.
                    BTSScanProfileDetails reply = await this.doAppDataRequest<BTSScanProfileDetails>(BTSCommand.setScanProfile, setScanProfile, false);

                    if (reply.result == BTSResult.DeviceNotLicensed)
                    {
                        // _scanProfileId is left unchanged on this path, so the next
                        // profile-checked request tries again.
                        throw new DwWcfException(DwWcfException.ErrorCodeT.NoLicense, string.Format(rscMessages.DeviceNotLicensed, deviceName));
                    }
                    else
                    {
                        if (_scanProfileId != 0)
                        {
                            ret = true;
                        }
                        // The id is recorded for any reply other than DeviceNotLicensed, including
                        // non-OK results, so the same profile is not re-sent before every request.
                        _scanProfileId = profileId;

                        if (reply.result == BTSResult.OK)
                        {
                            // Feature settings are saved only for OK replies. The picking and
                            // goods-in settings go to separate preference groups, and a group is
                            // left untouched when its feature flag is absent.
                            Preferences.Set("ActiveFeatures", (int)reply.activeFeatures, "BELMEZA.scan");

                            if (reply.activeFeatures.HasFlag(BTSActiveFeaturesT.Picking))
                            {
                                Preferences.Set("AutoColloCode", reply.autoColloCode, "pickingProfile");
                                Preferences.Set("AutoPackageCode", reply.autoPackageCode, "pickingProfile");
                                Preferences.Set("AutoUpload", reply.autoUpload, "pickingProfile");
                                Preferences.Set("TransportPickingOnly", reply.transportPickingOnly, "pickingProfile");
                            }

                            if (reply.activeFeatures.HasFlag(BTSActiveFeaturesT.GoodsIn))
                            {
                                Preferences.Set("AutoBlackBoxPackageCode", reply.autoBlackBoxPackageCode, "goodsInProfile");
                                Preferences.Set("ImageSize", reply.imageSize.ToString(), "goodsInProfile");
                                Preferences.Set("CompressImageBeforeUpload", reply.compressImageBeforeUpload, "goodsInProfile");
                                Preferences.Set("AutoPrintBlackBoxLabel", reply.autoPrintBlackBoxLabel, "goodsInProfile");
                            }
                        }
                    }
                }
                catch (DwWcfException)
                {
                    // DwWcfException, including the license error above and connection errors from
                    // doAppDataRequest, reaches the caller without the generic alert.
                    throw;
                }
                catch (Exception excp)
                {
                    await _userDialogs.AlertAsync(excp.Message, rscMessages.CannotSetScanProfile);
                    // Resetting to 0 makes the next profile-checked request attempt the profile
                    // again.
                    _scanProfileId = 0;
                }
                finally
                {
                    if (doHide)
                    {
                        this._userDialogs.HideLoading();
                    }
                }
            }
            return ret;
        }

        public void resetScanProfile()
        {
            // Forces the next profile-checked request to send the profile again.
            _scanProfileId = 0;
        }

        private static bool OnValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (certificate != null)
            {
                string key = certificate.GetPublicKeyString();
            }

            return true;
        }



        private async Task logon()
        {
            // The order is settings check, then certificate handling, then connecting. A missing
            // server name throws before any network access.
            initIOC();
            string serverName = Preferences.Get("WcfServerName", null, "BELMEZA.scan");
            if (string.IsNullOrEmpty(serverName))
            {
                throw new DwWcfException(DwWcfException.ErrorCodeT.ServerNotSet, rscMessages.specifyDwWcfServer);
            }

            bool useHttps = Preferences.Get("WcfUseHttps", true, "BELMEZA.scan");
            // The certificate handler is touched only for HTTPS. Over HTTP, a handler attached by
            // an earlier logon stays attached.
            if (useHttps)
            {
                initSkipCertificateCheck(Preferences.Get("WcfSkipCertificateCheck", false, "BELMEZA.scan"));
            }

            bool dwProject = Preferences.Get("WcfDwProject", false, "BELMEZA.scan");

            try
            {
                if (dwProject)
                {
                    // Project mode starts no keep-alive thread.
                    await connectDwProject(url(useHttps, serverName));
                }
                else
                {
                    await logon(url(useHttps, serverName), _wcfCredentials.userName, _wcfCredentials.passwordEncrypted);
                    if (_dwConnectClient != null)
                    {
                        (new Thread(() => keepAlive())).Start();
                    }
                    else
                    {
                        _wcfCredentials.userName = null;
                    }
                }
            }
            catch (EndpointNotFoundException)
            {
                // EndpointNotFoundException must be caught before CommunicationException, from
                // which it derives; otherwise it would get the generic message.
                throw new DwWcfException(DwWcfException.ErrorCodeT.ServerUnreachable, rscMessages.EndpointNotFound);
            }
            catch (CommunicationException excp)
            {
                throw new DwWcfException(DwWcfException.ErrorCodeT.ServerUnreachable, rscMessages.ConnectionError + " [" + excp.GetType().Name + "]", excp);
            }
        }

        /// <summary>
        /// Tests the settings passed in rather than the preferences. The finally block always
        /// closes the session, so nothing from the test stays connected, but a certificate-handler
        /// change made here stays in effect process-wide. No keep-alive thread is started. The
        /// result is the formatted server info or the server's error text.
        /// </summary>
        public async Task<string> testLogon(bool useHttps, bool skipCertificateCheck, string serverName, string userName, string password)
        {
            initIOC();

            try
            {
                if (useHttps)
                {
                    initSkipCertificateCheck(skipCertificateCheck);
                }

                await logon(url(useHttps, serverName), userName, password);

                if (_dwConnectClient != null)
                {
                    return await formattedDwInfo();
                }
                else
                {
                    return "not connected";
                }
            }
            finally
            {
                closeConnection();
            }
        }

        /// <summary>
        /// Same flow as testLogon, but the connection is made in project mode without credentials.
        /// </summary>
        public async Task<string> testConnectDwProject(bool useHttps, bool skipCertificateCheck, string serverName)
        {
            initIOC();
            try
            {
                if (useHttps)
                {
                    initSkipCertificateCheck(skipCertificateCheck);
                }
                await connectDwProject(url(useHttps, serverName));
                if (_dwConnectClient != null)
                {
                    return await formattedDwInfo();
                }
                else
                {
                    return "not connected";
                }
            }
            finally
            {
                closeConnection();
            }
        }


        private string url(bool useHttps, string serverName)
        {
            if (serverName.Contains(".svc"))
            {
                return serverName;
            }
            else
            {
                return "http" + (useHttps ? "s" : "") + "://" + serverName + "/Dw.WcfService.svc";
            }
        }

        private void initSkipCertificateCheck(bool skipCertificateCheck)
        {
            // The flag keeps the process-wide callback to at most one subscription, however often
            // logon or the test methods run.
            if (skipCertificateCheck)
            {
                if (!_ServerCertificateValidationCallbackSet)
                {
                    ServicePointManager.ServerCertificateValidationCallback += OnValidateCertificate;
                    _ServerCertificateValidationCallbackSet = true;
                }
            }
            else
            {
                if (_ServerCertificateValidationCallbackSet)
                {
                    ServicePointManager.ServerCertificateValidationCallback -= OnValidateCertificate;
                    _ServerCertificateValidationCallbackSet = false;
                }
            }
        }

        /// <summary>
        /// A null info result means the query failed, so the server's last error text for the
        /// session is returned instead. The last format argument is always "--".
        /// </summary>
        private async Task<string> formattedDwInfo()
        {
            DwInfo dwInfo = await Task.Run(() =>
            {
                return _dwConnectClient.GetDwInfo(SessionToken);
            });

            if (dwInfo != null)
            {
                return string.Format(
                    rscMessages.DwProjectConnectionInfo,
                    dwInfo.programName,
                    dwInfo.dwVersion,
                    dwInfo.machineName,
                    dwInfo.userName,
                    "--");
            }
            else
            {
                return await Task.Run(() =>
                {
                    return _dwConnectClient.GetError(SessionToken);
                });
            }
        }

        private void CheckConnection(bool internet)
        {
            // Local access is enough unless internet is required, and Internet access always
            // passes. Any other state throws NoLAN. Both calls in this class pass internet: false.
            var networkAccess = Connectivity.NetworkAccess;

            switch (networkAccess)
            {
                case NetworkAccess.Local:
                    if (internet)
                    {
                        throw new DwWcfException(DwWcfException.ErrorCodeT.NoInternet, rscMessages.QualityControlPage_noInternetConnection);
                    }
                    break;

                case NetworkAccess.Internet:
                    break;

                default:
                    throw new DwWcfException(DwWcfException.ErrorCodeT.NoLAN, rscMessages.QualityControlPage_noLANConnection);
            }
        }

        /// <summary>
        /// The blocking Logon runs on the thread pool. On success, the client and token are stored.
        /// On failure, the server's error text decides the outcome: a non-empty text gives
        /// InvalidCredentials with that text, and an empty one gives ServerUnreachable. A failed
        /// client is never stored, and no keep-alive thread is started here.
        /// </summary>
        private async Task logon(string url, string userName, string password)
        {
            CheckConnection(internet: false);

            // Closing first logs off the previous session and stops its keep-alive thread before a
            // new client replaces it.
            closeConnection();

            DwConnectClient dwWcfClient = new DwConnectClient(
                endpointConfiguration: global::Belmeza.WcfService.DwConnectClient.EndpointConfiguration.BasicHttpBinding_IDwConnect,
                remoteAddress: url);

            if (password == NOPASS)
            {
                password = "";
            }

            // Captured by the lambda so that the out value from Logon is visible here and can be
            // passed to GetError on failure.
            string sessionToken = null;
            if (await Task.Run(() =>
                {
                    return dwWcfClient.Logon(userName, password, out sessionToken);
                }))
            {
                _dwConnectClient = dwWcfClient;
                SessionToken = sessionToken;
            }
            else
            {
                string reply = await Task.Run(() =>
                 {
                     return dwWcfClient.GetError(sessionToken);
                 });

                if (!string.IsNullOrEmpty(reply))
                {
                    closeConnection();
                    throw new DwWcfException(DwWcfException.ErrorCodeT.InvalidCredentials, reply);
                }
                else
                {
                    throw new DwWcfException(DwWcfException.ErrorCodeT.ServerUnreachable);
                }
            }
        }

        /// <summary>
        /// Same success and failure handling as logon(url, user, password), but no credentials are
        /// sent and no network-state check runs before connecting.
        /// </summary>
        private async Task connectDwProject(string url)
        {
            closeConnection();

            DwConnectClient dwWcfClient = new DwConnectClient(
                endpointConfiguration: global::Belmeza.WcfService.DwConnectClient.EndpointConfiguration.BasicHttpBinding_IDwConnect,
                remoteAddress: url);

            string sessionToken = null;
            if (await Task.Run(() =>
                {
                    return dwWcfClient.ConnectDwProject(out sessionToken);
                }))
            {
                _dwConnectClient = dwWcfClient;
                SessionToken = sessionToken;
            }
            else
            {
                string reply = await Task.Run(() =>
                {
                    return dwWcfClient.GetError(sessionToken);
                });

                if (!string.IsNullOrEmpty(reply))
                {
                    closeConnection();
                    throw new DwWcfException(DwWcfException.ErrorCodeT.InvalidCredentials, reply);
                }
                else
                {
                    throw new DwWcfException(DwWcfException.ErrorCodeT.ServerUnreachable);
                }
            }
        }

        /// <summary>
        /// Both encrypt and decrypt return their input unchanged, so a stored "encrypted" password
        /// is the same text that is sent to Logon.
        /// </summary>
        public string encrypt(string pw)
        {
            return pw;
        }

        public string decrypt(string pw)
        {
            return pw;
        }

        public async Task<string> GetError()
        {
            // DwConnectClient() may log on first. SessionToken is read after that await, so it
            // belongs to the session just created.
            return await Task.Run(async () =>
            {
                return (await DwConnectClient()).GetError(SessionToken);
            });

        }

        /// <summary>
        /// An Error result is shown to the user with a beep but still returned. Timeouts,
        /// DwWcfException and EndpointNotFoundException are reported to App Center and rethrown as
        /// a plain Exception with a user-facing message. Other exceptions, such as faults,
        /// propagate unchanged.
        /// </summary>
        public async Task<TResult> AppDataRequest<TResult>(BTSCommand command, BTSBase btsInfo)
            where TResult : BTSBase
        {
            try
            {
                TResult ret = await this.doAppDataRequest<TResult>(command, btsInfo, checkScanProfile: true);
                if (ret?.result == BTSResult.Error)
                {
                    await this._userDialogs.AlertAsync(ret.msg, beep: true, title: rscMessages.DwWcfError);
                }
                return ret;
            }
            catch (TimeoutException excp)
            {
                Crashes.TrackError(excp);
                throw new Exception(rscMessages.timeout, excp);
            }
            catch (DwWcfException wcfException)
            {
                Crashes.TrackError(wcfException);
                throw new Exception(wcfException.formatMessage(rscMessages.QualityControlPage_noDwWcfConnection));
            }
            catch (EndpointNotFoundException excp)
            {
                Crashes.TrackError(excp);
                throw new Exception(rscMessages.EndpointNotFound, excp);
            }
        }

        public async Task<TResult> AppDataRequest2<TResult>(BTSCommand command, BTSBase btsInfo)
            where TResult : BTSBase
        {
            // Same request as AppDataRequest, but without the error alert or exception
            // translation, so callers handle raw exceptions.
            return await this.doAppDataRequest<TResult>(command, btsInfo, checkScanProfile: true);
        }

        /// <summary>
        /// Checks network state, serializes the request and sends it on the thread pool, logging on
        /// and sending the scan profile first when needed. A SessionInvalid fault is retried once,
        /// after the user confirms, on a fresh session; a second fault propagates. A
        /// ScanProfileNotSelected reply leads to one more send with checkScanProfile false, which
        /// cannot loop.
        /// </summary>
        private async Task<TResult> doAppDataRequest<TResult>(BTSCommand command, BTSBase btsInfo, bool checkScanProfile)
            where TResult : BTSBase
        {
            CheckConnection(internet: false);

            // A null request object is sent as null JSON, carrying only the command.
            string json = btsInfo != null ? JsonConvert.SerializeObject(btsInfo, cBtCommunication.JsonSettings) : null;

            var appDataSend = new AppData() { command = (int)command, json = json };

            AppData appDataReceive;
            try
            {
                appDataReceive = await Task.Run(async () =>
                {
                    DwConnectClient dwWcfClient = await this.DwConnectClient();
                    // The client is obtained before setScanProfile, whose own request uses the
                    // same session through the same accessor.
                    if (checkScanProfile && _scanProfileId == 0)
                    {
                        await this.setScanProfile();
                    }
                    return dwWcfClient.AppDataRequest(this.SessionToken, appDataSend);
                });
            }
            catch (FaultException<DwWcfExceptionDetails> excpDetails)
            {
                if (excpDetails.Detail.SessionInvalid)
                {
                    // Closing clears the session so that DwConnectClient() in the retry performs a
                    // new logon.
                    closeConnection();
                    if (await this._userDialogs.ConfirmAsync(rscMessages.retryConnection, null, rscMessages.OK, rscMessages.Cancel))
                    {
                        appDataReceive = await Task.Run(async () =>
                        {
                            DwConnectClient dwWcfClient = await this.DwConnectClient();
                            if (checkScanProfile && _scanProfileId == 0)
                            {
                                await this.setScanProfile();
                            }
                            return dwWcfClient.AppDataRequest(this.SessionToken, appDataSend);
                        });
                    }
                    else
                    {
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }

            // The alert does not stop processing. A reply without JSON then yields null.
            if (appDataReceive == null || appDataReceive.command == (int)BTSCommand.Error)
            {
                await _userDialogs.AlertAsync("BELMEZA.wcf returned error", "internal error");
            }

            if (appDataReceive?.json != null)
            {
                var resultData = JsonConvert.DeserializeObject<TResult>(appDataReceive.json);
                if (resultData.result == BTSResult.ScanProfileNotSelected && checkScanProfile)
                {
                    // If the stored ScanProfileId is also 0, setScanProfile sends nothing because
                    // it equals the reset value, and the repeated request runs without a profile.
                    _scanProfileId = 0;
                    await this.setScanProfile();
                    resultData = await this.doAppDataRequest<TResult>(command, btsInfo, checkScanProfile: false);
                }
                return resultData;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Opens the remote file and treats handle 0 as failure. It copies chunks until GetChunk
        /// returns 0 or less, writing only the returned byte count, and then releases the handle.
        /// FileMode.Create overwrites any existing local file, so a retry after a mid-download
        /// SessionInvalid fault replaces the partial file. A missing client also yields false.
        /// </summary>
        public async Task<bool> downloadFile(string filePath, string urlExpanded)
        {
            try
            {
                return await Task.Run(async () =>
                {
                    var dwWcfClient = await this.DwConnectClient();

                    if (dwWcfClient == null)
                    {
                        return false;
                    }

                    int chunkHandle = dwWcfClient.OpenFile(this.SessionToken, -1, urlExpanded);
                    if (chunkHandle == 0)
                    {
                        return false;
                    }

                    using (var dstStream = new FileStream(filePath, mode: FileMode.Create))
                    {
                        byte[] chunk = null;
                        int chunkSize;
                        while ((chunkSize = dwWcfClient.GetChunk(this.SessionToken, chunkHandle, out chunk)) > 0)
                        {
                            dstStream.Write(chunk, 0, chunkSize);
                        }
                    }

                    dwWcfClient.ReleaseStream(this.SessionToken, chunkHandle);

                    return true;
                });
            }
            catch (FaultException<DwWcfExceptionDetails> excpDetails)
            {
                if (excpDetails.Detail.SessionInvalid)
                {
                    // The same download runs again once on a new session, and only if the user
                    // confirms.
                    closeConnection();
                    if (await this._userDialogs.ConfirmAsync(rscMessages.retryConnection, null, rscMessages.OK, rscMessages.Cancel))
                    {
                        return await Task.Run(async () =>
                        {
                            var dwWcfClient = await this.DwConnectClient();

                            if (dwWcfClient == null)
                            {
                                return false;
                            }

                            int chunkHandle = dwWcfClient.OpenFile(this.SessionToken, -1, urlExpanded);
                            if (chunkHandle == 0)
                            {
                                return false;
                            }

                            using (var dstStream = new FileStream(filePath, mode: FileMode.Create))
                            {
                                byte[] chunk = null;
                                int chunkSize;
                                while ((chunkSize = dwWcfClient.GetChunk(this.SessionToken, chunkHandle, out chunk)) > 0)
                                {
                                    dstStream.Write(chunk, 0, chunkSize);
                                }
                            }

                            dwWcfClient.ReleaseStream(this.SessionToken, chunkHandle);

                            return true;
                        });
                    }
                    else
                    {
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Uploads the local file in 32 KB chunks. BeginUpLogo returns a handle, and 0 means
        /// NoWcfBuffer with the server's error text. Each chunk is sent with its byte count, then
        /// EndUpLogo attaches the upload to item.id and item.iOt. A SessionInvalid fault repeats
        /// the whole upload once, after the user confirms.
        /// </summary>
        public async Task<bool> uploadLogoFile(string filePath, sIdOt item)
        {
            string sessionToken = this.SessionToken;
            try
            {
                return await Task.Run(async () =>
                {
                    var dwWcfClient = await this.DwConnectClient();
                    if (dwWcfClient == null)
                    {
                        return false;
                    }
                    // Re-read after DwConnectClient(), which may have just logged on and replaced
                    // the token captured above.
                    sessionToken = this.SessionToken;

                    byte[] chunk = new byte[32768];

                    string sendFileName = Path.GetFileName(filePath);

                    using (var sourceStream = File.OpenRead(filePath))
                    {
                        int uploadSize = (int)sourceStream.Length;
                        int totalBytes = 0;

                        int hUpload = dwWcfClient.BeginUpLogo(sessionToken, sendFileName);
                        if (hUpload == 0)
                        {
                            throw new DwWcfException(DwWcfException.ErrorCodeT.NoWcfBuffer, "Cannot start Upload: " + dwWcfClient.GetError(sessionToken));
                        }

                        var stopWatch = new System.Diagnostics.Stopwatch();
                        stopWatch.Start();

                        using (IProgressDialog progressDialog = this._userDialogs.Progress(rscMessages.uploadPhoto, null, null, true, null))
                        {
                            progressDialog.PercentComplete = 0;
                            while (true)
                            {
                                // An empty file breaks out before the percentage line, so the
                                // division by uploadSize never runs with zero.
                                int bytes = sourceStream.Read(chunk, 0, chunk.Length);
                                if (bytes == 0)
                                {
                                    break;
                                }
                                dwWcfClient.UploadChunk(sessionToken, hUpload, chunk, bytes);
                                totalBytes += bytes;
                                // For example, a 100000-byte file after its first 32768-byte chunk
                                // gives 32768 * 100 / 100000 = 32 percent.
                                progressDialog.PercentComplete = totalBytes * 100 / uploadSize;
                            }
                        }
                        stopWatch.Stop();

                        dwWcfClient.EndUpLogo(sessionToken, hUpload, item.id, item.iOt);
                    }
                    return true;
                });
            }
            catch (FaultException<DwWcfExceptionDetails> excpDetails)
            {
                if (excpDetails.Detail.SessionInvalid)
                {
                    // Closing clears the session so the repeated upload below logs on again and
                    // reads the new token.
                    closeConnection();
                    if (await this._userDialogs.ConfirmAsync(rscMessages.retryConnection, null, rscMessages.OK, rscMessages.Cancel))
                    {
                        return await Task.Run(async () =>
                        {
                            var dwWcfClient = await this.DwConnectClient();
                            if (dwWcfClient == null)
                            {
                                return false;
                            }
                            sessionToken = this.SessionToken;

                            byte[] chunk = new byte[32768];

                            string sendFileName = Path.GetFileName(filePath);

                            using (var sourceStream = File.OpenRead(filePath))
                            {
                                int uploadSize = (int)sourceStream.Length;
                                int totalBytes = 0;

                                int hUpload = dwWcfClient.BeginUpLogo(sessionToken, sendFileName);
                                if (hUpload == 0)
                                {
                                    throw new DwWcfException(DwWcfException.ErrorCodeT.NoWcfBuffer, "Cannot start Upload: " + dwWcfClient.GetError(sessionToken));
                                }

                                var stopWatch = new System.Diagnostics.Stopwatch();
                                stopWatch.Start();

                                using (IProgressDialog progressDialog = this._userDialogs.Progress(rscMessages.uploadPhoto, null, null, true, null))
                                {
                                    progressDialog.PercentComplete = 0;
                                    while (true)
                                    {
                                        int bytes = sourceStream.Read(chunk, 0, chunk.Length);
                                        if (bytes == 0)
                                        {
                                            break;
                                        }
                                        dwWcfClient.UploadChunk(sessionToken, hUpload, chunk, bytes);
                                        totalBytes += bytes;
                                        progressDialog.PercentComplete = totalBytes * 100 / uploadSize;
                                    }
                                }
                                stopWatch.Stop();

                                dwWcfClient.EndUpLogo(sessionToken, hUpload, item.id, item.iOt);
                            }
                            return true;
                        });
                    }
                    else
                    {
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }
        }
    }

}
