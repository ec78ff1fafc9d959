/*
 * Caches per-item files under FileSystem.CacheDirectory in folders named "<ot>_<id>". These hold
 * PDF documents fetched through IDwWcf and shown in-app, item logos, and images saved under
 * separate cache subpaths. Linked documents and logos are checked against the server's hash
 * through a sidecar ".hash" file, and a file is fetched again when the hashes differ or the file
 * is missing. Failures are mostly reported through IDwUserDialogs alerts or a toast instead of
 * being rethrown. Logo and hash file access shares one lock, because logo updates run on a
 * background task.
 */
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.DwWcf;
using BELMEZA.Scan.Interfaces;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace BELMEZA.Scan.Services
{
    public class DocumentCache : IDocumentCache
    {
        IDwUserDialogs _userDialogs;
        IDwWcf _dwWcf;
        public const string blackBoxImagePath = "BlackBoxPackageImages";

        /// <summary>
        /// Guards logo and ".hash" reads, writes and deletes so that the background updateLogos and
        /// other callers do not interleave on the same files.
        /// </summary>
        object _lockFileOp = new object();

        public DocumentCache(IDwUserDialogs userDialogs, IDwWcf iDwWcf)
        {
            _userDialogs = userDialogs;
            _dwWcf = iDwWcf;
        }

        /// <summary>
        /// Requests the item's PDF links, lets the user pick one by name, then downloads it through
        /// downloadLink and opens it with showPdf. A failed or null request ends the method after
        /// an alert, or silently when the result is null.
        /// </summary>
        public async Task ShowDocumentList(sIdOt item, string itemName, string itemTypeName)
        {
            BTSLinkList linksResult = null;

            try
            {
                _userDialogs.ShowLoading(rscMessages.BT_btCommunication);
                linksResult = await _dwWcf.AppDataRequest<BTSLinkList>(BTSCommand.getLinks, new BTSGetLinks() { parentId = item.id, iOtParent = (int)item.ot, extensions = "pdf" });
                if (linksResult == null)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
                return;
            }
            finally
            {
                // Runs on every exit of the try, including the early return for a null result, so
                // the loading indicator never stays up.
                _userDialogs.HideLoading();
            }

            // A null linkInfo list counts as empty, so the user gets the "no documents" message.
            if ((linksResult.linkInfo?.Count ?? 0) > 0)
            {
                string selectedString = await _userDialogs.ActionSheetAsync(rscMessages.SelectDocument, rscMessages.Cancel, null, null,
                    linksResult.linkInfo.Select(li => li.linkName).ToArray());
                if (selectedString == rscMessages.Cancel) return;

                // When several links share a name, the first one wins.
                var selectedLinkInfo = linksResult.linkInfo.FirstOrDefault(li => li.linkName == selectedString);
                if (selectedLinkInfo == null)
                    return;

                var downloadedFile = await downloadLink(item, selectedLinkInfo);
                if (downloadedFile != null)
                    await showPdf(downloadedFile);
            }
            else
            {
                // Falls back to the name otExtender gives for the object type when no itemTypeName
                // is passed.
                string msgNoDocumentsAvailable = string.Format(rscMessages.NoDocumentsForTransport, itemTypeName ?? otExtender.name(item.ot), itemName);
                await _userDialogs.AlertAsync(msgNoDocumentsAvailable);
            }
        }

        async Task<string> downloadLink(sIdOt item, BTSLink linkInfo)
        {
            try
            {
                var cacheFolder = new DirectoryInfo(Path.Combine(getItemFileCachePath(item).FullName, "Links", $"{linkInfo.iLinkLevel}_{linkInfo.linkId}"));
                cacheFolder.Create();
                // Backslashes become slashes so Path.GetFileName takes only the last segment, even
                // on platforms where '\' is not a separator.
                var filePath = Path.Combine(cacheFolder.FullName, Path.GetFileName(linkInfo.urlExpanded.Replace('\\', '/')));
                var hashPath = filePath + ".hash";

                string hash = null;
                // A hash is read only when both files exist. Otherwise it stays null.
                if (File.Exists(filePath) && File.Exists(hashPath))
                {
                    hash = File.ReadAllText(hashPath);
                }

                try
                {
                    _userDialogs.ShowLoading(rscMessages.BT_btCommunication);
                    // A link without a hash is fetched again by id, and the first returned entry
                    // replaces it, including its URL.
                    if (linkInfo.hash == null)
                    {
                        // no local link info available, load it
                        var linkInfos = await _dwWcf.AppDataRequest<BTSLinkList>(BTSCommand.getLink, new BTSGetLink() { linkId = linkInfo.linkId, iLinkLevel = linkInfo.iLinkLevel });
                        var loadedLink = linkInfos?.linkInfo?.FirstOrDefault();
                        if (loadedLink == null)
                        {
                            await _userDialogs.AlertAsync(rscMessages.linkNotAvailable);
                            return null;
                        }
                        linkInfo = loadedLink;
                    }

                    // A null server hash never equals a stored hash, but equals null when nothing
                    // is stored, in which case an existing file is reused without downloading and
                    // a missing one is downloaded.
                    if (hash != linkInfo.hash || !File.Exists(filePath))
                    {
                        if (await _dwWcf.downloadFile(filePath, linkInfo.urlExpanded))
                        {
                            // The hash is written only after a successful download, so a failed
                            // download leaves the stored hash unchanged and the method returns
                            // null.
                            File.WriteAllText(hashPath, linkInfo.hash);
                        }
                        else
                            return null;
                    }
                    return filePath;
                }
                catch (Exception ex)
                {
                    await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
                    return null;
                }
                finally
                {
                    _userDialogs.HideLoading();
                }
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message);
                return null;
            }
        }

        // remove files in file cache
        public async Task RemoveDocuments(sIdOt item)
        {
            try
            {
                var cacheFolder = getItemFileCachePath(item);
                if (cacheFolder.Exists)
                    cacheFolder.Delete(true);
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message);
            }
        }

        // remove file cache folders selected by deleteCache (all of them when no selector is given)
        public async Task CleanupDocuments(Func<int, bool> deleteCache, objectT ot)
        {
            try
            {
                // Id -1 is a placeholder; only Parent is used, which is the cache directory
                // itself. With prefix "X_", folder "X_42" yields id 42, while "X_abc" fails to
                // parse and is kept. Folders under image cachePaths are not top-level, so they are
                // never matched.
                var fileCache = getItemFileCachePath(new sIdOt(-1, ot)).Parent;
                var cachePrefix = prefixCache(ot);
                foreach (var folder in fileCache.GetDirectories($"{cachePrefix}*"))
                {
                    if (int.TryParse(folder.Name.Substring(cachePrefix.Length), out var id))
                    {
                        // A null selector deletes every matching folder.
                        if (deleteCache?.Invoke(id) ?? true)
                            folder.Delete(true);
                    }
                }
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message);
            }
        }

        /// <summary>
        /// Per-item folder: for example, ot X and id 42 give &lt;cache&gt;/X_42.
        /// </summary>
        DirectoryInfo getItemFileCachePath(sIdOt item)
        {
            return new DirectoryInfo(Path.Combine(FileSystem.CacheDirectory, $"{prefixCache(item.ot)}{item.id}"));
        }

        /// <summary>
        /// Uses the enum value's name, so renaming an objectT member orphans its existing cache
        /// folders.
        /// </summary>
        string prefixCache(objectT ot)
        {
            return $"{ot}_";
        }

        /// <summary>
        /// Copies the whole file into memory and hands it to the PDF plugin under a fresh GUID file
        /// name, opened in-app. Errors become alerts.
        /// </summary>
        async Task showPdf(string pdfName)
        {
            try
            {
                using (var sourceStream = File.OpenRead(pdfName))
                {
                    using (var pdfStream = new MemoryStream())
                    {
                        sourceStream.CopyTo(pdfStream);

                        await CrossXamarinFormsSaveOpenPDFPackage.Current.SaveAndView(Guid.NewGuid().ToString() + ".pdf", "application/pdf", pdfStream, PDFOpenContext.InApp);
                    }
                }
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message);
            }

        }
        /// <summary>
        /// Unlike downloadLink, this method has no hash check. It downloads into &lt;item
        /// folder&gt;/Files on every call, replacing an earlier file with the same name, and shows
        /// the PDF only when the download reports success.
        /// </summary>
        public async Task downloadAndShowPdf(sIdOt item, string urlExpanded)
        {
            try
            {
                var cacheFolder = new DirectoryInfo(Path.Combine(getItemFileCachePath(item).FullName, "Files"));
                cacheFolder.Create();
                var filePath = Path.Combine(cacheFolder.FullName, Path.GetFileName(urlExpanded.Replace('\\', '/')));
                if (await _dwWcf.downloadFile(filePath, urlExpanded))
                {
                    await showPdf(filePath);
                }
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message);
            }
        }


        #region Item Images
        /// <summary>
        /// Runs the update on the thread pool. updateLogos handles its own errors with a toast, so
        /// those errors do not fault the returned task.
        /// </summary>
        public async Task LoadLogosAsync(List<cItemLogoHash> itemLogoHashes)
        {
            // run in background
            await Task.Run(async () =>
            {
                await updateLogos(itemLogoHashes);
            });
        }

        /// <summary>
        /// Entries with a null hash are always requested from the server. Entries with a hash are
        /// compared with the local ".hash" file. On a mismatch, supplied logo bytes are written
        /// directly; otherwise the item is requested. Server results are written, and requested
        /// items the server did not return lose their cached logo.
        /// </summary>
        async Task updateLogos(List<cItemLogoHash> itemLogoHashes)
        {
            try
            {
                // The SortedSet removes duplicate items, so each item is requested only once.
                SortedSet<sIdOt> loadRequests = new SortedSet<sIdOt>(itemLogoHashes
                        .Where(ilh => !ilh.item.empty)
                        .Where(ilh => ilh.hash == null)
                        .Select(ilh => ilh.item));
                foreach (var ilh in itemLogoHashes
                        .Where(ilh => !ilh.item.empty)
                        .Where(ilh => ilh.hash != null)
                        .Distinct())
                {
                    var localFileName = Path.Combine(getItemFileCachePath(ilh.item).FullName, "logo.png");
                    var hashPath = localFileName + ".hash";
                    // Starts as an empty string, so a missing logo or hash file counts as a
                    // mismatch for any non-empty hash.
                    string localHash = "";

                    if (File.Exists(localFileName) && File.Exists(hashPath))
                    {
                        lock (_lockFileOp)
                        {
                            // Checked again under the lock, because deleteFileFromCache may remove
                            // the file between the first check and acquiring the lock.
                            if (File.Exists(hashPath))
                            {
                                localHash = File.ReadAllText(hashPath);
                            }
                        }
                    }

                    if (ilh.hash != localHash)
                    {
                        if (ilh.logo == null)
                            loadRequests.Add(ilh.item);
                        else
                            writeClearImage(ilh.item, ilh.hash, ilh.logo);
                    }
                }

                if (loadRequests.Count > 0)
                {
                    try
                    {
                        // ConfigureAwait(false) lets the continuation stay on a pool thread. This
                        // is acceptable here, since no UI work follows before the toast.
                        var result = await _dwWcf.AppDataRequest<BTSLogos>(BTSCommand.getLogo, new BTSGetLogo() { items = loadRequests.Distinct().Select(it => it.ToBTSItem()).ToList() }).ConfigureAwait(false);
                        if (result?.logos != null)
                        {
                            foreach (var logo in result.logos)
                            {
                                var item = sIdOt.FromBTSItem(logo.item);
                                writeClearImage(item, logo.hash, logo.logo);
                                // Removes the item by sIdOt equality, so what is left afterwards
                                // are the items the server sent no logo for.
                                loadRequests.Remove(item);
                            }
                        }

                        // Deleting these makes ItemImage fall back to the placeholder or null for
                        // items without a server logo.
                        foreach (var item in loadRequests)
                            deleteFileFromCache(item);
                    }
                    catch (Exception ex)
                    {
                        // Adds a localized prefix. The outer catch turns this into the toast.
                        throw new Exception(rscMessages.DocumentCache_loadLogoError + Environment.NewLine + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                _userDialogs.Toast("Fehler beim Laden der Bilder " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the cached logo.png when the item is non-empty and the file exists. Otherwise it
        /// returns "noImage.png" when placeholder is true, and null when it is false.
        /// </summary>
        public ImageSource ItemImage(sIdOt item, bool placeholder)
        {
            string imagePath = null;
            if (!item.empty)
            {
                imagePath = Path.Combine(getItemFileCachePath(item).FullName, "logo.png");
                if (!File.Exists(imagePath))
                    imagePath = null;
            }
            if (imagePath == null)
            {
                if (placeholder)
                    imagePath = "noImage.png";
                else
                    return null;
            }
            return new FileImageSource() { File = imagePath };
        }


        /// <summary>
        /// Image folders sit under their own cachePath, for example
        /// &lt;cache&gt;/&lt;cachePath&gt;/X_42. They stay apart from the per-item document folder
        /// and from CleanupDocuments.
        /// </summary>
        DirectoryInfo imageCacheDir(sIdOt item, string cachePath, bool create)
        {
            var cacheDir = new DirectoryInfo(Path.Combine(FileSystem.CacheDirectory, cachePath, $"{prefixCache(item.ot)}{item.id}"));
            if (create)
                cacheDir.Create();
            return cacheDir;
        }

        /// <summary>
        /// Keeps the photo's own file name, so a second photo with the same name overwrites the
        /// first.
        /// </summary>
        public async Task<string> SaveImageToCache(sIdOt item, FileResult photo, string cachePath)
        {
            var cacheDir = imageCacheDir(item, cachePath, true);
            var newFileString = Path.Combine(cacheDir.FullName, photo.FileName);

            using (var stream = await photo.OpenReadAsync())
            using (var newStream = new FileStream(newFileString, FileMode.Create))
                await stream.CopyToAsync(newStream);

            return newFileString;
        }

        /// <summary>
        /// A new GUID name per call means repeated saves never overwrite each other.
        /// </summary>
        public async Task<string> SaveImageToCache(sIdOt item, byte[] bytes, string cachePath)
        {
            var cacheDir = imageCacheDir(item, cachePath, true);
            var newFileString = Path.Combine(cacheDir.FullName, $"{Guid.NewGuid():D}.png");

            using (var newStream = new FileStream(newFileString, FileMode.Create))
                await newStream.WriteAsync(bytes, 0, bytes.Length);

            return newFileString;
        }

        /// <summary>
        /// Removes the whole cachePath tree for all items at once.
        /// </summary>
        public void CleanupImages(string cachePath)
        {
            var cacheDir = new DirectoryInfo(Path.Combine(FileSystem.CacheDirectory, cachePath));
            if (cacheDir.Exists)
                cacheDir.Delete(true);
        }

        public void CleanupImages(sIdOt item, string cachePath)
        {
            var cacheDir = imageCacheDir(item, cachePath, false);
            if(cacheDir.Exists)
                cacheDir.Delete(true);
        }

        /// <summary>
        /// Returns true when the file was deleted or did not exist, and false only when deletion
        /// throws.
        /// </summary>
        public bool TryDeleteFile(string fullPath)
        {
            try
            {
                if (File.Exists(fullPath))
                    File.Delete(fullPath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The image is written before its hash, so a failed image write leaves the old hash. The
        /// next comparison then mismatches and the logo is fetched again. Exceptions are swallowed.
        /// </summary>
        void writeClearImage(sIdOt item, string hash, byte[] logo)
        {
            var localImagePath = getItemFileCachePath(item);
            localImagePath.Create();
            var localFileName = Path.Combine(localImagePath.FullName, "logo.png");
            var hashPath = localFileName + ".hash";

            try
            {
                lock (_lockFileOp)
                {
                    using (var logoStream = File.Open(localFileName, FileMode.Create))
                    {
                        logoStream.Write(logo, 0, logo.Length);
                    }

                    File.WriteAllText(hashPath, hash);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The hash file is deleted first and each delete ignores its own error. If the logo
        /// deletion fails, the leftover logo has no hash and is treated as a mismatch on the next
        /// update.
        /// </summary>
        void deleteFileFromCache(sIdOt item)
        {
            var localImagePath = getItemFileCachePath(item);
            var localFileName = Path.Combine(localImagePath.FullName, "logo.png");
            var hashPath = localFileName + ".hash";
            lock (_lockFileOp)
            {
                try
                {
                    File.Delete(hashPath);
                }
                catch
                {
                }
                try
                {
                    File.Delete(localFileName);
                }
                catch
                {
                }
            }
        }
        #endregion
    }
}
