// Stand-in for Steamworks remote (cloud) storage: files kept in a local folder, asynchronous reads
// and writes reported through RunCallbacks.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
    public static class SteamRemoteStorage
    {
        private static string storageFolder;
        private static ulong nextCall = 1;
        private static readonly Dictionary<ulong, byte[]> reads = new Dictionary<ulong, byte[]>();

        // Where the files live: set by the host or a test, else "SteamRemoteStorage" under the
        // application's persistent data folder (or the temp folder when that is unset).
        public static string StorageFolder
        {
            get
            {
                if (!string.IsNullOrEmpty(storageFolder)) return storageFolder;
                string root = UnityEngine.Application.persistentDataPath;
                if (string.IsNullOrEmpty(root)) root = Path.GetTempPath();
                return Path.Combine(root, "SteamRemoteStorage");
            }
            set { storageFolder = value; }
        }

        private static string PathOf(string file)
        {
            if (string.IsNullOrEmpty(file) || Path.IsPathRooted(file) || file.Contains("..")) return null;
            return Path.Combine(StorageFolder, file);
        }

        private static List<string> Files()
        {
            List<string> names = new List<string>();
            string folder = StorageFolder;
            if (!Directory.Exists(folder)) return names;
            foreach (string f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                names.Add(Path.GetRelativePath(folder, f).Replace('\\', '/'));
            }
            names.Sort(StringComparer.Ordinal);
            return names;
        }

        /// <summary>
        /// Both always return true here, while in Steamworks either can be false when the user has
        /// turned cloud saving off for the app or the account.
        /// </summary>
        public static bool IsCloudEnabledForApp() { return true; }
        public static bool IsCloudEnabledForAccount() { return true; }

        public static bool FileExists(string file)
        {
            string p = PathOf(file);
            return p != null && File.Exists(p);
        }

        public static int GetFileSize(string file)
        {
            return FileExists(file) ? (int)new FileInfo(PathOf(file)).Length : 0;
        }

        public static int GetFileCount() { return Files().Count; }

        public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes)
        {
            List<string> names = Files();
            if (iFile < 0 || iFile >= names.Count)
            {
                pnFileSizeInBytes = 0;
                return string.Empty;
            }
            pnFileSizeInBytes = GetFileSize(names[iFile]);
            return names[iFile];
        }

        public static bool FileDelete(string file)
        {
            if (!FileExists(file)) return false;
            File.Delete(PathOf(file));
            return true;
        }

        // The bytes are written now; RemoteStorageFileWriteAsyncComplete_t comes with a later RunCallbacks.
        public static SteamAPICall_t FileWriteAsync(string file, byte[] data, uint cubData)
        {
            string p = PathOf(file);
            if (p == null || data == null || cubData > data.Length) return SteamAPICall_t.Invalid;
            RemoteStorageFileWriteAsyncComplete_t done;
            try
            {
                // Written to local disk only; nothing is uploaded or synced between machines as
                // Steam Cloud does.
                Directory.CreateDirectory(Path.GetDirectoryName(p));
                byte[] copy = new byte[cubData];
                Array.Copy(data, copy, cubData);
                File.WriteAllBytes(p, copy);
                done.m_eResult = EResult.k_EResultOK;
            }
            catch (IOException)
            {
                done.m_eResult = EResult.k_EResultFail;
            }
            SteamAPI.Post(done);
            return new SteamAPICall_t(nextCall++);
        }

        // The range is read now and held under the returned handle until FileReadAsyncComplete takes
        // it; RemoteStorageFileReadAsyncComplete_t comes with a later RunCallbacks.
        public static SteamAPICall_t FileReadAsync(string file, uint nOffset, uint cubToRead)
        {
            if (!FileExists(file)) return SteamAPICall_t.Invalid;
            byte[] all = File.ReadAllBytes(PathOf(file));
            if (nOffset > all.Length) return SteamAPICall_t.Invalid;
            uint count = (uint)Math.Min((long)cubToRead, all.Length - (long)nOffset);
            byte[] part = new byte[count];
            Array.Copy(all, nOffset, part, 0, count);
            SteamAPICall_t handle = new SteamAPICall_t(nextCall++);
            reads[handle.m_SteamAPICall] = part;
            RemoteStorageFileReadAsyncComplete_t done;
            done.m_hFileReadAsync = handle;
            done.m_eResult = EResult.k_EResultOK;
            done.m_nOffset = nOffset;
            done.m_cubRead = count;
            SteamAPI.Post(done);
            return handle;
        }

        // Copies up to cubToRead bytes of the read into pvBuffer and releases the handle.
        public static bool FileReadAsyncComplete(SteamAPICall_t hReadCall, byte[] pvBuffer, uint cubToRead)
        {
            byte[] part;
            if (!reads.TryGetValue(hReadCall.m_SteamAPICall, out part)) return false;
            reads.Remove(hReadCall.m_SteamAPICall);
            if (pvBuffer == null) return true;
            long n = Math.Min(Math.Min((long)cubToRead, part.Length), pvBuffer.Length);
            Array.Copy(part, pvBuffer, n);
            return true;
        }

        internal static void Reset()
        {
            storageFolder = null;
            reads.Clear();
        }
    }
}
