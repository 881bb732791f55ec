/*
 * Caches downloaded bytes in a local storage folder, one file per URL, named hash.yyyyMMddHHmm so
 * the expiry travels with the file. Initialize must run first: it scans the folder, rebuilds the
 * in-memory index from hash to expiry, and deletes expired or unparsable files. Get, save and
 * delete check the index through IsUrlCached, rebuild the file name from the hash and the stored
 * expiry, and hold the static semaphore so these operations run one at a time across all
 * instances.
 */
using PCLStorage;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Utils;

namespace SELDENOR.Mobile.Core.Helpers
{
    public class FileCache : IFileCache
    {
        /// <summary>
        /// Static, so all instances share one lock for reads, writes and deletes.
        /// </summary>
        private static readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Null until Initialize finishes; the other methods read it without a null check, so
        /// Initialize must complete before them.
        /// </summary>
        private Dictionary<string, DateTime> _fileIndex = null;
        /// <summary>
        /// Minute precision, so an expiry is truncated to the minute in the file name and after a
        /// rescan.
        /// </summary>
        private const string DateFormat = "yyyyMMddHHmm";

        public async Task Initialize()
        {
            // Scans only once per instance; later calls do nothing.
            if (_fileIndex == null)
            {
                Dictionary<string, DateTime> fileIndex = new Dictionary<string, DateTime>();
                IFolder folder = await GetStorageFolderAsync();
                var files = await folder.GetFilesAsync();
                foreach (var file in files)
                {
                    // Splits the name at its first dot into the hash and the expiry text, matching
                    // the layout GetFileName writes.
                    string hash = file.Name.Substring(0, file.Name.IndexOf('.'));

                    string dateString = file.Name.Substring(file.Name.IndexOf('.') + 1);
                    // Starts one minute in the past, so a date that fails to parse lands in the
                    // delete branch.
                    DateTime date = DateTime.Now.AddMinutes(-1); //Marked expired
                    try
                    {
                        date = DateTime.ParseExact(dateString, DateFormat, CultureInfo.InvariantCulture);
                    }
                    catch { }
                    // Keeps a file while now is earlier than or equal to its expiry; otherwise the
                    // file is deleted and delete errors are ignored.
                    if (DateTime.Compare(DateTime.Now, date) <= 0)
                    {
                        fileIndex[hash] = date;
                    }
                    else
                    {
                        try
                        {
                            await file.DeleteAsync();
                        }
                        catch (Exception) { }
                    }
                }
                // The index is published only after the whole scan, replacing nothing that was
                // there before.
                _fileIndex = fileIndex;
            }
        }
        public async Task<string> GetFileNameAsync(string url)
        {
            await semaphoreSlim.WaitAsync();
            try
            {
                // Returns the full path folder.Path/fileName for a live entry and null otherwise,
                // without checking that the file still exists.
                if (IsUrlCached(url))
                {
                    string hash = GetUrlHash(url);
                    DateTime expiry = _fileIndex[hash];
                    string fileName = GetFileName(url, expiry);
                    IFolder folder = await GetStorageFolderAsync();
                    return $"{folder.Path}/{fileName}";
                }
                return null;
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }
        public async Task<byte[]> GetFileAsync(string url)
        {
            await semaphoreSlim.WaitAsync();
            try
            {
                if (IsUrlCached(url))
                {
                    string hash = GetUrlHash(url);
                    DateTime expiry = _fileIndex[hash];
                    string fileName = GetFileName(url, expiry);
                    IFolder folder = await GetStorageFolderAsync();
                    IFile file = await folder.GetFileAsync(fileName);
                    using (Stream mystream = await file.OpenAsync(PCLStorage.FileAccess.Read))
                    {
                        // Copies the file into memory in 16 KB chunks.
                        byte[] buffer = new byte[16 * 1024];
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            int read;
                            while ((read = mystream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                memoryStream.Write(buffer, 0, read);
                            }
                            return memoryStream.ToArray();
                        }
                    }
                }
                return null;
            }
            catch {
                return null;
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }
        public async Task SaveFileAsync(string url, byte[] data, double expirySeconds)
        {
            await semaphoreSlim.WaitAsync();
            try
            {
                // A still-live entry is left untouched and the new data is dropped.
                if (!IsUrlCached(url))
                {
                    string hash = GetUrlHash(url);
                    DateTime expiry = DateTime.Now.AddSeconds(expirySeconds);
                    string fileName = GetFileName(url, expiry);
                    IFolder folder = await GetStorageFolderAsync();
                    IFile file;
                    try
                    {
                        file = await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
                        using (Stream mystream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                        {
                            mystream.Write(data, 0, data.Length);
                        }
                        // The index changes only after the write succeeds, so a failed save leaves
                        // no entry.
                        _fileIndex[hash] = expiry;
                    }
                    catch
                    {
                        // Removes any partly written file so a later Initialize does not index it.
                        try
                        {
                            file = await folder.GetFileAsync(fileName);
                            await file.DeleteAsync();
                        }
                        catch { }
                    }
                }
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        public async Task DeleteFileAsync(string url)
        {
            await semaphoreSlim.WaitAsync();
            try
            {
                if (IsUrlCached(url))
                {
                    IFolder folder = await GetStorageFolderAsync();
                    string hash = GetUrlHash(url);
                    DateTime expiry = _fileIndex[hash];
                    string fileName = GetFileName(url, expiry);
                    try
                    {
                        IFile file = await folder.GetFileAsync(fileName);
                        await file.DeleteAsync();
                    }
                    catch { }
                    // The entry is removed even if deleting the file failed.
                    _fileIndex.Remove(hash);

                }
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        private bool IsUrlCached(string url)
        {
            string hash = GetUrlHash(url);
            DateTime? expiry = _fileIndex.ContainsKey(hash) ? _fileIndex[hash] : (DateTime?)null;
            // Live while now is not past the expiry; expired entries stay in the index but count
            // as misses.
            return expiry.HasValue && !(DateTime.Compare(DateTime.Now, expiry.Value) > 0);
        }

        /// <summary>
        /// Deterministic hash: starts from a fixed seed, adds each UTF-16 code unit and multiplies,
        /// wrapping on overflow, and returns uppercase hex with no leading zeros.
        /// </summary>
        private String GetUrlHash(String url)
        {
            unchecked
            {
                ulong hash = 3074457345618258791ul;
                foreach (char s in url)
                {
                    hash += s;
                    hash *= 3074457345618258799ul;
                }
                return string.Format("{0:X}", hash);
            }
        }

        private String GetFileName(String url, DateTime expiry)
        {
            string hash = GetUrlHash(url);
            return $"{hash}.{expiry.ToString(DateFormat)}";
        }

        async Task<IFolder> GetStorageFolderAsync()
        {
            IFolder rootFolder = FileSystem.Current.LocalStorage;
            // Creates the folder when the check finds no folder under that name, otherwise opens
            // the existing one; this runs on every call.
            if (
                await rootFolder.CheckExistsAsync(Constants.FileCacheStorageFolder) !=
                ExistenceCheckResult.FolderExists)
            {
                return await rootFolder.CreateFolderAsync(Constants.FileCacheStorageFolder,
                    CreationCollisionOption.ReplaceExisting);
            }
            return await rootFolder.GetFolderAsync(Constants.FileCacheStorageFolder);
        }
    }

}
