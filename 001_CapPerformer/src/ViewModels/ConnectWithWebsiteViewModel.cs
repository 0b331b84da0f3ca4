/*
 * Drives synchronisation of the local cap collection with a website. It keeps the website address,
 * login and DPAPI-encrypted password in user settings and authenticates through
 * ConnectWithWebsiteService. On request it then compares the server and computer cap lists,
 * uploads and deletes caps, and updates catalog and website information. EstablishConnection must
 * succeed first, because the send command is enabled only while IsConnectionEstablished is true
 * and no operation is running. SendDataToWebsite runs a fixed chain of helpers; each catches its
 * own errors, reports them to the status bar and log, and returns null or false so the chain
 * stops, while per-cap results and server error texts build up in ConnectionResponseMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices.MVVM;
using CapPerformer.Exceptions;
using CapPerformer.Other;
using CapPerformer.Properties;
using CapPerformer.Services;
using CapPerformer.ViewModels.Common;
using Common.Dtos;
using Common.Enums;
using Common.Utils;
using System.Text;
using System.Security.Cryptography;

namespace CapPerformer.ViewModels
{
    public class ConnectWithWebsiteViewModel : BaseViewModel
    {
        #region Constants

        /// <summary>
        /// Drawn on both sides of a section title in the response log, such as the header before
        /// the list of sent caps.
        /// </summary>
        private const string HorizontalLine = "――――――――――――――――――――――――――――――――――";
        /// <summary>
        /// Frames an upper-cased error title in the response log, written just before the raw
        /// server reply that caused it.
        /// </summary>
        private const string ErrorIndicator = "^^^^^^^^^";

        #endregion

        #region Fields

        private readonly ConnectWithWebsiteService _connectWithWebsiteService;
        private readonly ComputerStorageService _computerStorageService;

        /// <summary>
        /// Created lazily by the ConnectionResponseMessage getter; this class only appends to it,
        /// so the log keeps growing across runs of the same instance.
        /// </summary>
        private StringBuilder _connectionResponseMessage;
        private string _websitePassword;
        private bool _isWorking;
        private string _websiteAddress;
        private string _websiteUsername;
        private bool _isConnectionEstablished;

        #endregion

        #region Constructor

        /// <summary>
        /// The fields start as null, so assigning the three credential properties here runs their
        /// full setters: each writes its value back to settings and saves. The setters also run
        /// before the service and commands exist, which their null-conditional calls allow for.
        /// </summary>
        public ConnectWithWebsiteViewModel()
        {
            WebsiteAddress = Properties.Settings.Default.connect_website_website_address;
            WebsiteUsername = Properties.Settings.Default.connect_website_login;
            // The stored password is Base64 DPAPI ciphertext; UnprotectPassword turns it back into
            // plain text or falls back to the raw setting.
            WebsitePassword = UnprotectPassword(Properties.Settings.Default.connect_website_password);
            var apiVersion = Properties.Settings.Default.connect_website_api_version;

            // The service is bound to the address read at start-up; later address changes reach it
            // through UpdateWebsiteAddress in the setter.
            _connectWithWebsiteService = new ConnectWithWebsiteService(apiVersion, WebsiteAddress);
            _computerStorageService = new ComputerStorageService();

            // Each command pairs an async handler with a can-execute predicate that
            // RefreshCommands re-evaluates whenever IsWorking or a credential changes.
            EstablishConnectionCommand = new AsyncCommand(EstablishConnection, CanExecuteEstablishConnection);
            SendDataToWebsiteCommand = new AsyncCommand(SendDataToWebsite, CanSendDataToWebsite);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Busy flag held for the duration of connecting or sending; the setter refreshes both
        /// commands so they are disabled while it is true.
        /// </summary>
        private bool IsWorking
        {
            get => _isWorking;
            set
            {
                Set(() => IsWorking, ref _isWorking, value);
                RefreshCommands();
            }
        }

        /// <summary>
        /// The builder is mutated in place, so Set never sees a new reference;
        /// AppendResponseMessage raises the change notice itself so that bindings update.
        /// </summary>
        public StringBuilder ConnectionResponseMessage
        {
            get => _connectionResponseMessage ?? (_connectionResponseMessage = new StringBuilder());
            set => Set(ref _connectionResponseMessage, value);
        }

        public IAsyncCommand EstablishConnectionCommand { get; }

        /// <summary>
        /// Commands are not refreshed here: the send command sees a new value only when IsWorking
        /// is reset afterwards, as the finally block in EstablishConnection does.
        /// </summary>
        public bool IsConnectionEstablished
        {
            get => _isConnectionEstablished;
            set => Set(ref _isConnectionEstablished, value);
        }

        public IAsyncCommand SendDataToWebsiteCommand { get; }

        public string WebsiteAddress
        {
            get => _websiteAddress;
            set
            {
                // The value must not be null, since it is trimmed first; Set returns false when
                // the trimmed value equals the current one, and then nothing is saved or
                // forwarded.
                if (!Set(ref _websiteAddress, value.Trim(' '))) return;
                // Null-conditional because the constructor assigns this property before the
                // service is created.
                _connectWithWebsiteService?.UpdateWebsiteAddress(_websiteAddress);
                Properties.Settings.Default.connect_website_website_address = _websiteAddress;
                Properties.Settings.Default.Save();
                RefreshCommands();
            }
        }

        public string WebsitePassword
        {
            get => _websitePassword;
            set
            {
                if (!Set(ref _websitePassword, value.Trim(' '))) return;
                // Encrypted with Windows DPAPI in the current user scope and Base64 encoded, so
                // only the same user account can read it back in UnprotectPassword.
                Properties.Settings.Default.connect_website_password =
                    Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser));
                Properties.Settings.Default.Save();
                RefreshCommands();
            }
        }

        public string WebsiteUsername
        {
            get => _websiteUsername;
            set
            {
                if (!Set(ref _websiteUsername, value.Trim(' '))) return;
                Properties.Settings.Default.connect_website_login = value;
                Properties.Settings.Default.Save();
                RefreshCommands();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reverses the WebsitePassword setter: Base64 decode, DPAPI unprotect for the current
        /// user, then UTF-8 decode. A setting that is not valid Base64 or cannot be decrypted is
        /// returned unchanged.
        /// </summary>
        private static string UnprotectPassword(string password)
        {
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(password), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
                return password; // empty, or saved before it was encrypted
            }
        }

        private void AppendResponseMessage(string value)
        {
            ConnectionResponseMessage.Append(value + "\n");
            RaisePropertyChanged(() => ConnectionResponseMessage);
        }

        /// <summary>
        /// Sending needs a successful authentication and no running operation.
        /// </summary>
        private bool CanSendDataToWebsite(object obj)
        {
            return IsConnectionEstablished && !IsWorking;
        }

        /// <summary>
        /// All three credentials must be non-empty after the setters' trimming, and no operation
        /// may be running.
        /// </summary>
        private bool CanExecuteEstablishConnection(object obj)
        {
            return !string.IsNullOrEmpty(WebsiteAddress) &&
                   !string.IsNullOrEmpty(WebsiteUsername) &&
                   !string.IsNullOrEmpty(WebsitePassword) &&
                   !IsWorking;
        }

        /// <summary>
        /// Deletes the listed caps on the server one by one and logs a line for each. Only the
        /// exact reply "Deleted" counts as success. Any other reply is logged under an error header
        /// and ends the loop, so later caps are not attempted and the method returns false. An
        /// empty list logs only the header and returns true. Service exceptions are left to
        /// SynchronizeContentWithServer, its caller.
        /// </summary>
        private async Task<bool> DeleteCapsOnServer(List<CollectionCapDto> listOfWebsiteCaps)
        {
            var headerComment = HorizontalLine + " " +
                                Resources.ListOfCapsDeletedOnServer + " " +
                                HorizontalLine;
            AppendResponseMessage(headerComment);

            foreach (var capServer in listOfWebsiteCaps)
            {
                var response = await _connectWithWebsiteService.DeleteCap(capServer);
                switch (response)
                {
                    case "Deleted":
                        AppendResponseMessage(FormatCapInformation(capServer) + " " + Resources.Deleted.ToUpper());
                        break;

                    default:
                        AppendResponseMessage(FormatCapInformation(capServer));
                        var errorHeader = ErrorIndicator + " " +
                                          Resources.ErrorWhileSending.ToUpper() + " " +
                                          ErrorIndicator;
                        AppendResponseMessage(errorHeader);
                        AppendResponseMessage(response);
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Stores the authentication result in IsConnectionEstablished. A false result shows a
        /// wrong address or credentials message. If Authenticate throws, the assignment never
        /// completes, so the previous value stays. IsWorking is cleared in finally on every path,
        /// which also refreshes both commands.
        /// </summary>
        private async Task EstablishConnection()
        {
            try
            {
                StatusInfoViewModel.SetNewMessage(Resources.EstablishingConnectionWait, new StatusLevelInfo());

                IsWorking = true;
                IsConnectionEstablished = await _connectWithWebsiteService.Authenticate(WebsiteUsername, WebsitePassword);

                if (!IsConnectionEstablished)
                {
                    StatusInfoViewModel.SetNewMessage(Resources.WrongWebsiteUrlLoginPassword, new StatusLevelError(), 5000);
                    return;
                }

                StatusInfoViewModel.SetNewMessage(Resources.SuccessfullyConnectedWithWebsite, new StatusLevelOk(), 5000);
            }
            catch (Exception ex)
            {
                const string logMessage = "Unexpected error during establishing connection to website '{0}', login '{1}'";
                Logger.Error(string.Format(logMessage, WebsiteAddress, WebsiteUsername), ex);
                StatusInfoViewModel.SetNewMessage(Resources.UnexpectedErrorDuringAuthentication, new StatusLevelError(), 5000);
            }
            finally
            {
                IsWorking = false;
            }
        }

        /// <summary>
        /// The null-conditional calls matter because property setters call this from the
        /// constructor before the commands are assigned.
        /// </summary>
        private void RefreshCommands()
        {
            EstablishConnectionCommand?.RaiseCanExecuteChanged();
            SendDataToWebsiteCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Builds one fixed-width, left-aligned log row: path plus file name padded to 100
        /// characters, a cork column of 12, an unbottled column of 30, then the comment padded to
        /// 12. Longer values are not cut and push later columns right. For example, path "A" and
        /// file "b.png" give "A\b.png" followed by 93 spaces.
        /// </summary>
        private string FormatCapInformation(CollectionCapDto cap)
        {
            return $"{cap.Path + "\\" + cap.FileName,-100}" +
                   $"{(cap.Attribute.HasFlag(CapAttribute.IsCork) ? Resources.Cork : string.Empty),-12}" +
                   $"{(cap.Attribute.HasFlag(CapAttribute.IsUnbottled) ? Resources.Unbottled : string.Empty),-30}" +
                   $"{cap.Comment,-12}";
        }

        /// <summary>
        /// Reads all caps and the catalog structure from the computer. Every failure is reported
        /// and turned into a tuple of two nulls, which SendDataToWebsite treats as a stop signal. A
        /// bad folder or file name shows its path for 10 seconds.
        /// </summary>
        private async Task<Tuple<IEnumerable<CollectionCapDto>, CollectionMenuEntryDto>> GetAllComputerCaps()
        {
            try
            {
                StatusInfoViewModel.Info(Resources.RefreshingInformationAboutFilesOnComputerWait);
                return await _computerStorageService.GetAllCaps();
            }
            catch (TooManyNestedFoldersMoveOrDeleteException)
            {
                StatusInfoViewModel.Error(Resources.TooManyNestedFoldersMoveOrDelete, 5000);
                return new Tuple<IEnumerable<CollectionCapDto>, CollectionMenuEntryDto>(null, null);
            }
            catch (WrongNameException exception)
            {
                const int showTime = 10000;
                StatusInfoViewModel.Error(Resources.FolderOrFileNameMustConsistsOf
                                               + " (" + exception.Path + ")", showTime);
                return new Tuple<IEnumerable<CollectionCapDto>, CollectionMenuEntryDto>(null, null);
            }
            catch (Exception ex)
            {
                Logger.Error("GetAllComputerCaps error", ex);
                StatusInfoViewModel.Error(Resources.ErrorWhileCreatingListOfCaps, 5000);
                return new Tuple<IEnumerable<CollectionCapDto>, CollectionMenuEntryDto>(null, null);
            }
        }

        /// <summary>
        /// Returns the server's cap list, or null after logging and reporting any exception.
        /// </summary>
        private async Task<IEnumerable<CollectionCapDto>> GetAllWebsiteCaps()
        {
            try
            {
                return await _connectWithWebsiteService.GetAllCaps();
            }
            catch (Exception ex)
            {
                Logger.Error("GetAllWebsiteCaps error", ex);
                StatusInfoViewModel.Error(Resources.ErrorWhileGettingListOfCapsFromServer, 5000);
                return null;
            }
        }

        /// <summary>
        /// Delegates the comparison to ComputerStorageService. The caller uses the first item as
        /// server caps that are candidates for deletion and the second as computer caps to send.
        /// Any exception yields two nulls.
        /// </summary>
        private Tuple<IEnumerable<CollectionCapDto>, IEnumerable<CollectionCapDto>> GetDifference(IEnumerable<CollectionCapDto> websiteCaps,
            List<CollectionCapDto> computerCaps)
        {
            try
            {
                return _computerStorageService.GetDifference(websiteCaps, computerCaps);
            }
            catch (Exception ex)
            {
                Logger.Error("GetDifference error", ex);
                StatusInfoViewModel.Error(Resources.ErrorWhileCreatingDifference, 5000);
                return new Tuple<IEnumerable<CollectionCapDto>, IEnumerable<CollectionCapDto>>(null, null);
            }
        }

        /// <summary>
        /// Uploads the catalog structure. Only the reply "Updated" counts as success; any other
        /// reply goes to both the response log and the error log.
        /// </summary>
        private async Task<bool> SendCatalogToServer(CollectionMenuEntryDto computerCatalogModel)
        {
            try
            {
                StatusInfoViewModel.Info(Resources.SendingInformationAboutCatalogsToServerWait);
                var response = await _connectWithWebsiteService.UpdateCatalogsInformation(computerCatalogModel);
                switch (response)
                {
                    case "Updated":
                        break;

                    default:
                        var errorHeader = ErrorIndicator + " " +
                                          Resources.ErrorWhileUpdatingCatalogsOnTheServer.ToUpper() + " " +
                                          ErrorIndicator;
                        AppendResponseMessage(errorHeader);
                        AppendResponseMessage(response);
                        Logger.Error("SendCatalogToServer switch error:\n" + response);
                        StatusInfoViewModel.Error(Resources.ErrorWhileUpdatingCatalogsOnTheServer, 5000);
                        return false;
                }
            }
            catch (Exception ex)
            {
                StatusInfoViewModel.Error(Resources.ErrorWhileSendingInformationAboutCatalogs, 5000);
                Logger.Error("SendCatalogToServer error", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the upload chain in a fixed order: fetch server caps, read computer caps and
        /// catalogs, compute the difference, send and delete caps, update catalogs, then update
        /// website information. Each helper reports its own failure, so a null or false result here
        /// only clears IsWorking and stops, and no later step runs.
        /// </summary>
        private async Task SendDataToWebsite()
        {
            StatusInfoViewModel.Info(Resources.LoadingDataFromServer);

            IsWorking = true;

            var websiteCaps = await GetAllWebsiteCaps();

            if (websiteCaps == null)
            {
                IsWorking = false;
                return;
            }

            var (computerCaps, computerCatalogModel) = await GetAllComputerCaps();

            if (computerCatalogModel == null || computerCaps == null)
            {
                IsWorking = false;
                return;
            }

            // GetDifference takes a List, hence the copy.
            var (newWebsiteCaps, missingComputerCaps) = GetDifference(websiteCaps, computerCaps.ToList());

            if (newWebsiteCaps == null || missingComputerCaps == null)
            {
                IsWorking = false;
                return;
            }

            // Copied into a list because SynchronizeContentWithServer removes entries from it as
            // caps are reported updated.
            if (!await SynchronizeContentWithServer(newWebsiteCaps.ToList(), missingComputerCaps))
            {
                IsWorking = false;
                return;
            }

            if (!await SendCatalogToServer(computerCatalogModel))
            {
                IsWorking = false;
                return;
            }

            if (!await SendWebsiteInformationResult())
            {
                IsWorking = false;
                return;
            }

            const int showTime = 15000;
            StatusInfoViewModel.Ok(Resources.SuccessSentAllInformation, showTime);
            IsWorking = false;
        }

        /// <summary>
        /// Sends the two additional attributes from SettingsProvider; as with catalogs, success
        /// needs the exact reply "Updated".
        /// </summary>
        private async Task<bool> SendWebsiteInformationResult()
        {
            try
            {
                var settingsProvider = new SettingsProvider();
                var websiteInformationDto = new WebsiteInformationDto
                {
                    AdditionalAttribute1 = settingsProvider.AdditionalAttribute1,
                    AdditionalAttribute2 = settingsProvider.AdditionalAttribute2
                };

                StatusInfoViewModel.Info(Resources.SendingInformationAboutWebsiteToServerWait);
                var response = await _connectWithWebsiteService.UpdateWebsiteInformation(websiteInformationDto);
                switch (response)
                {
                    case "Updated":
                        break;

                    default:
                        var errorHeader = ErrorIndicator + " " +
                                          Resources.ErrorWhileUpdatingWebsiteInformation.ToUpper() + " " +
                                          ErrorIndicator;
                        AppendResponseMessage(errorHeader);
                        AppendResponseMessage(response);
                        Logger.Error("SendWebsiteInformationResult switch error:\n" + response);
                        StatusInfoViewModel.Error(Resources.ErrorWhileUpdatingWebsiteInformation, 5000);
                        return false;
                }
            }
            catch (Exception ex)
            {
                StatusInfoViewModel.Error(Resources.ErrorWhileUpdatingWebsiteInformation, 5000);
                Logger.Error("SendCatalogToServer error", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends every computer cap, then deletes whatever is left in listOfWebsiteCaps. "Updated"
        /// means the cap already exists on the server, so its entry is taken off the deletion list.
        /// "Added" leaves the list as it is. Any other reply returns false before anything is
        /// deleted. The list is modified in place, so the caller passes a copy.
        /// </summary>
        private async Task<bool> SynchronizeContentWithServer(List<CollectionCapDto> listOfWebsiteCaps, IEnumerable<CollectionCapDto> listOfComputerCaps)
        {
            try
            {
                StatusInfoViewModel.Info(Resources.SendingInformationToServerWait);
                var headerComment = HorizontalLine + " " +
                                    Resources.ListOfCapsSentToServer + " " +
                                    HorizontalLine;
                AppendResponseMessage(headerComment);

                foreach (var capComputer in listOfComputerCaps)
                {
                    var response = await _connectWithWebsiteService.SendNewOrUpdatedCap(capComputer);

                    switch (response)
                    {
                        case "Updated":
                            AppendResponseMessage(FormatCapInformation(capComputer) + " " + Resources.Updated.ToUpper());

                            // A server cap matches on equal checksum, or on equal file name in the
                            // same folder after both paths pass through CapPathHelper.UnifyPath.
                            // With no match FindIndex gives -1, RemoveAt throws
                            // ArgumentOutOfRangeException, and the catch below returns false.
                            var indexCapOnWebsite = listOfWebsiteCaps.FindIndex(x => x.CheckSum == capComputer.CheckSum || (CapPathHelper.UnifyPath(x.Path) == CapPathHelper.UnifyPath(capComputer.Path) && x.FileName == capComputer.FileName));
                            listOfWebsiteCaps.RemoveAt(indexCapOnWebsite);

                            break;

                        case "Added":
                            AppendResponseMessage(FormatCapInformation(capComputer) + " " + Resources.New.ToUpper());
                            break;

                        default:
                            AppendResponseMessage(FormatCapInformation(capComputer));
                            var errorHeader = ErrorIndicator + " " +
                                              Resources.ErrorWhileSending.ToUpper() + " " +
                                              ErrorIndicator;
                            AppendResponseMessage(errorHeader);
                            AppendResponseMessage(response);
                            Logger.Error("SynchronizeContentWithServer switch error:\n" + response);
                            StatusInfoViewModel.Error(Resources.ErrorWhileProcessingDataOnServer, 5000);
                            return false;
                    }
                }

                // Reached only when every cap was sent; the deletion result becomes this method's
                // result.
                return await DeleteCapsOnServer(listOfWebsiteCaps);
            }
            catch (Exception ex)
            {
                // Catches failures from sending, deleting or the list removal. Only an error
                // header goes to the response log; the exception itself goes to the error log.
                AppendResponseMessage(ErrorIndicator + " " +
                                      Resources.ErrorWhileProcessingDataOnServer.ToUpper() + " " +
                                      ErrorIndicator);
                StatusInfoViewModel.Error(Resources.ErrorWhileProcessingDataOnServer, 5000);
                Logger.Error("SendNewCapsToServer error", ex);
                return false;
            }
        }

        #endregion
    }
}
