/*
 * Steam Cloud save backend. Saves go out as asynchronous Steam writes, and reads pass through a
 * queue in which only the entry at index 0 is ever being read. CloudStartReadFileAsync starts that
 * read, Steam's completion arrives through OnFileReadAsyncReceived, and CloudCompleteFileReadAsync
 * decodes the bytes into a save, caches it in saveFiles, fires the waiting callbacks and starts
 * the next entry. Several requests for the same queued file share one entry. Reading, preloading
 * and cloud saving return early unless Init saw Steam running.
 */
using UnityEngine;
using Steamworks;
using System.IO;
using System.Collections.Generic;
using System;

public class pcSteamSaveDataManager : rwSaveDataManager
{
    /// <summary>
    /// One pending cloud read: the file name, the combined callbacks of everyone waiting for it,
    /// the Steam call handle, and the byte counts that tell whether the read is still in progress.
    /// </summary>
    public class AsyncLoadFileOperation
    {
        public string fileName;
        public OnSaveFileLoaded callback;
        public SteamAPICall_t handle;
        public int totalFileSize;
        public int sizeRead;

        public AsyncLoadFileOperation(string name, OnSaveFileLoaded callback)
        {
            fileName = name;
            this.callback = callback;
            // Starts with an invalid handle and both sizes at zero, so IsLoading stays false until
            // a size is set.
            handle = SteamAPICall_t.Invalid; 
            totalFileSize = sizeRead = 0;
        }

        public void AddCallback(OnSaveFileLoaded addtlCallback)
        {
            // Delegate combine: every requester of this file gets the same result, and combining
            // onto a null callback simply yields the added one.
            callback += addtlCallback;
        }

        public void SetHandle(SteamAPICall_t handle)
        {
            this.handle = handle;
            // An invalid handle is only logged here; CloudStartReadFileAsync checks the handle
            // itself and drops the entry.
            if(handle == SteamAPICall_t.Invalid)
            {
                Debug.LogErrorFormat("Async Load of {0} recieved an invalid handle {1}", fileName, handle.ToString());
            }
            else
            {
                Debug.LogFormat("Handle for {0} is {1}", fileName, handle.ToString());
            }
        }

        public void SetFileSizeTotal(int totalFileSize)
        {
            this.totalFileSize = totalFileSize;
        }

        //Return true if the entire file is read
        public bool AddBytesRead(int bytesRead)
        {
            sizeRead += bytesRead;
            // Needs an exact match: with a total of 120, adding 120 returns true, but a second add
            // of 120 would make 240 and return false.
            return sizeRead == totalFileSize;
        }

        public bool IsLoading()
        {
            // True only after a size has been set and before the bytes are added, so a zero-byte
            // file never counts as loading.
            return sizeRead < totalFileSize;
        }

        public void DoCallback(rwJSONObj saveData)
        {
            // Preloaded entries are queued with a null callback, so nothing is called for them;
            // failures are reported by the queue code directly, so this always passes true.
            if (callback != null)
            {
                callback(true, saveData);
            }
        }
    }

    //Since steam is super spotty with loading and reporting remote file counts, lets keep track of it
    int remoteFileCount;

    //Only run if we are sure that init finished properly
    bool didInitSuccessfully = false;

    /// <summary>
    /// First-in, first-out list of pending reads; index 0 is the file being read or about to be
    /// read, and later entries wait until it completes or fails.
    /// </summary>
    private List<AsyncLoadFileOperation> asyncLoadQueue = new List<AsyncLoadFileOperation>();

    //Checks to see if the specified file is already queued up, otherwise append it
    protected void AddAsyncLoad(string fileName, OnSaveFileLoaded callback)
    {
        // Linear search by exact file name; a match only gains the new callback, so one Steam read
        // serves every requester of that file.
        for(int i = 0; i < asyncLoadQueue.Count; ++i)
        {
            if(asyncLoadQueue[i].fileName == fileName)
            {
                asyncLoadQueue[i].AddCallback(callback);

                //No duplicates - return
                return;
            }
        }

        //Not already queued, add it
        asyncLoadQueue.Add(new AsyncLoadFileOperation(fileName, callback));
        Debug.LogFormat("Added {0} to Async File Loads - {1} file(s) in queue", fileName, asyncLoadQueue.Count);
    }

    public override void Init()
    {
        // Without Steam running, didInitSuccessfully stays false and the read, preload and save
        // paths below all return early.
        if (!SteamAPI.IsSteamRunning()) return;

        //Check to see if the user can actually save steam cloud files 
        if(!SteamRemoteStorage.IsCloudEnabledForApp()){
            // A disabled cloud is only logged here; init still counts as successful.
            Debug.LogError("Cloud Saves Are not enabled for Real Winners");
        }
        if(!SteamRemoteStorage.IsCloudEnabledForAccount()){
            Debug.LogErrorFormat("Cloud Saves Are not enabled for Account {0}", SteamFriends.GetPersonaName());
        }

        //Done
        didInitSuccessfully = true;
    }

    public override string SaveFolder
    {
        get
        {
            return "SteamSaves";
        }
    }
    
    public override void GetSaveFileAsync(string saveFileName, OnSaveFileLoaded callback)
    {            
        // Checked before the init state: with unsupported platform services the callback gets
        // failure and a null file at once.
        if (!rwPersistanceManager.PlatformServices.IsSupported())
        {
            callback(false, null);
            return;
        }

        rwJSONObj returnFile = null;

        if(!didInitSuccessfully)
        {
            // Before Init has succeeded the callback gets failure and nothing is queued.
            callback(false, returnFile);
            return;
        }

        //Having this file already saved up should be rare, but doesnt hurt to check
        if (!saveFiles.TryGetValue(saveFileName, out returnFile))
        {
            // The path is used only to create a fresh save; the Steam calls work on the bare file
            // name.
            string path = GetSavePath(saveFileName);
            //Try read the file we want, or create it baby style
            if (!SteamRemoteStorage.FileExists(saveFileName))
            {
                Debug.LogWarningFormat("Could not Find {0} in SteamRemoteStorage", saveFileName);
                // A file missing from the cloud is not treated as an error: the caller gets
                // success with a newly created save.
                returnFile = CreateSaveFile(path);
                callback(true, returnFile);
            }
            else
            {
                //File needs to be loaded from steam cloud
                AddAsyncLoad(saveFileName, callback);
                // If another read is in progress this start returns early and the new entry waits
                // its turn; the callback fires later on completion, or with false if its read
                // cannot be started.
                CloudStartReadFileAsync();
            }
        }
        else
        {
            // A cached file is returned at once, so the callback may run before this method
            // returns or on a later frame after an async read.
            callback(true, returnFile);
        }
    }

    public override void PreLoadAllSaveFiles()
    {
        if (!didInitSuccessfully)
        {
            return;
        }

        // Steam lists files by index, so indices 0 to count minus 1 are walked to get the names;
        // sizes are ignored here and fetched again when each read starts.
        remoteFileCount = SteamRemoteStorage.GetFileCount();

        Debug.LogFormat("SteamRemoteStorage: {0} file(s)", remoteFileCount);

        if(remoteFileCount > 0)
        {
            for (int i = 0; i < remoteFileCount; i++)
            {
                int fileSize = 0;
                string file = SteamRemoteStorage.GetFileNameAndSize(i, out fileSize);
                // Null callback, so preloaded files are only cached and nobody is notified; a file
                // some caller already queued is not added twice.
                AddAsyncLoad(file, null);
            }

            //Load all save files up
            CloudStartReadFileAsync();
        }
    }

    public override bool SaveFile(rwJSONObj jsonFile)
    {
        bool changesSaved = false;

        // An unchanged file skips the write and returns false, the same result as a failed write.
        if(jsonFile.HasUnsavedChanges())
        {
            changesSaved = CloudSaveAsync(jsonFile);
        }

        return changesSaved;
    }

    public override void DeleteAll()
    {
        //Agane, cant trust count alone
        remoteFileCount = SteamRemoteStorage.GetFileCount();

        Debug.LogFormat("SteamRemoteStorage: Attempting to delete {0} file(s)", remoteFileCount);

        // Does not check the init state or touch the load queue, and the cached saves are dropped
        // even if some cloud deletes failed.
        if (remoteFileCount > 0)
        {
            // backwards, as each delete shrinks the list
            for (int i = remoteFileCount - 1; i >= 0; i--)
            {
                int fileSize = 0;
                string file = SteamRemoteStorage.GetFileNameAndSize(i, out fileSize);

                // A failed delete is logged and the loop goes on, so one bad file does not stop
                // the rest.
                bool deleted = SteamRemoteStorage.FileDelete(file);

                if (deleted)
                {
                    Debug.LogFormat("SteamRemoteStorage: Deleted {0}", file);
                }
                else
                {
                    Debug.LogErrorFormat("SteamRemoteStorage: failed to delete '{0}'", file);
                }
            }
        }

        //Clear out list of loaded files as well
        saveFiles.Clear();
    }

    public override bool DeleteFile(rwJSONObj jsonFile)
    {
        bool deleted = false;
        // Only the cloud copy is removed; the object stays in the saveFiles cache.
        if (SteamRemoteStorage.FileExists(jsonFile.GetFileName()))
        {
            deleted = SteamRemoteStorage.FileDelete(jsonFile.GetFileName());
        }
        else
        {
            Debug.LogErrorFormat("failed to delete '{0}' - does not exist in Steam Remote Storage", jsonFile.GetFileName());
        }

        return deleted;
    }

    public void OnFileWriteAsyncReceived(RemoteStorageFileWriteAsyncComplete_t eventArgs)
    {
        // The result is only logged; the file was already marked as saved when the write was
        // queued, and a failure here does not change that.
        if(eventArgs.m_eResult != EResult.k_EResultOK)
        {
            Debug.LogErrorFormat("Failed FileWriteAsync {0}", eventArgs.m_eResult.ToString());
        }
    }

    public void OnFileReadAsyncReceived(RemoteStorageFileReadAsyncComplete_t eventArgs)
    {
        // On a failed read, completing with an empty buffer still finishes the Steam side of that
        // read.
        if (eventArgs.m_eResult != EResult.k_EResultOK)
        {
            Debug.LogErrorFormat("Failed FileReadAsync {0}", eventArgs.m_eResult.ToString());

            //Either way, mark us as done with this file
            byte[] idkBuffer = new byte[0];
            SteamRemoteStorage.FileReadAsyncComplete(eventArgs.m_hFileReadAsync, idkBuffer, 0);
        }
        else if (asyncLoadQueue.Count > 0 && asyncLoadQueue[0].handle == eventArgs.m_hFileReadAsync)
        {
            CloudCompleteFileReadAsync();
            Debug.LogFormat("FileReadAsynCompelted successfully for {0}", eventArgs.m_hFileReadAsync);
        }
    }

    public bool CloudSaveAsync(rwJSONObj saveFile)
    {
        if(!didInitSuccessfully)
        {
            return false;
        }

        bool bSetupSuccessfully = false;
        // Only saves whose JSON is external are written; any other save returns false without
        // touching Steam.
        if (saveFile.IsJSONExternal())
        {
            // BinaryWriter writes the Base64 text with a length prefix, and
            // BinaryReader.ReadString in CloudCompleteFileReadAsync undoes exactly this.
            String saveData = saveFile.GetRaw().SaveToBase64();

            MemoryStream buf = new MemoryStream(saveData.Length);
            BinaryWriter saveJsonWriter = new BinaryWriter(buf);

            saveJsonWriter.Write(saveData);
            buf.Position = 0;

            Debug.LogFormat("Attempting Steam Cloud save to {0} with {1} chars", saveFile.GetFileName(), saveData.Length);

            // Sends the stream's whole backing array, which can be longer than the bytes written.
            // A 100-char string takes 101 bytes including its one-byte prefix, so the array is at
            // least 101 long. ReadString stops after the prefixed string, so any trailing bytes
            // are ignored.
            SteamAPICall_t saveCall = pcSteamworks.FileWriteAsync(saveFile.GetFileName(), buf.GetBuffer(), (uint)buf.GetBuffer().Length);

            saveJsonWriter.Close();
            
            // Success means only that Steam accepted the request; the file is marked saved then,
            // before the write has finished.
            bSetupSuccessfully = saveCall != SteamAPICall_t.Invalid;
            if (bSetupSuccessfully)
            {
                saveFile.MarkAsSaved();
            }
        }

        return bSetupSuccessfully;
    }

    public bool CloudStartReadFileAsync()
    {
        if (!didInitSuccessfully)
        {
            Debug.LogWarning("SteamSaveDataManager: Tried to access a save file before steam was running");
            return false;
        }

        if (asyncLoadQueue.Count == 0)
        {
            Debug.LogWarning("SteamSaveDataManager: Nothing to load in the queue");
            return false;
        }

        // Only one read runs at a time: while the head entry is mid-read this call does nothing,
        // and the queue moves on when that read completes.
        if(asyncLoadQueue[0].IsLoading())
        {
            Debug.LogFormat("Steam Cloud Save: AsyncLoadQueue is operating on a different file now, load for {0} is postponed", asyncLoadQueue[0].fileName);
            return false;
        }

        bool bSetupSuccessfully = false;

        //Try to load from async
        Debug.LogFormat("Attempting Steam Cloud read of '{0}'", asyncLoadQueue[0].fileName);

        // Existence is checked again when the read actually starts, since the entry may have
        // waited in the queue.
        if(SteamRemoteStorage.FileExists(asyncLoadQueue[0].fileName))
        {
            int fileSize = SteamRemoteStorage.GetFileSize(asyncLoadQueue[0].fileName);

            asyncLoadQueue[0].SetFileSizeTotal(fileSize);

            Debug.LogFormat("Reading {0} bytes for {1}", fileSize, asyncLoadQueue[0].fileName);

            // Reads the whole file in one request from offset 0, so the entry later gets its full
            // size added in a single step.
            SteamAPICall_t loadHandle = pcSteamworks.FileReadAsync(asyncLoadQueue[0].fileName, 0, (uint)fileSize);            

            asyncLoadQueue[0].SetHandle(loadHandle);

            bSetupSuccessfully = loadHandle != SteamAPICall_t.Invalid;
        }
        else
        {
            Debug.LogErrorFormat("File not found by steam: {0}", asyncLoadQueue[0].fileName);
        }

        //Remove it from the queue on failure if the file read is not valid, tell its callers and load up the next
        if (!bSetupSuccessfully)
        {
            // Name and callback are taken before RemoveAt, so the failed entry is already out of
            // the queue when its requesters are told false.
            string lostFile = asyncLoadQueue[0].fileName;
            OnSaveFileLoaded lostCallback = asyncLoadQueue[0].callback;
            asyncLoadQueue.RemoveAt(0);
            Debug.LogErrorFormat("FileReadAsync failed - aborting load of {0} - {1} file(s) left in queue", lostFile, asyncLoadQueue.Count);
            if (lostCallback != null)
            {
                lostCallback(false, null);
            }
            if (asyncLoadQueue.Count >= 1)
            {
                // Recursion moves on to the next entry; each failing entry is removed first, so
                // the depth is bounded by the queue length.
                CloudStartReadFileAsync();
            }
        }

        return bSetupSuccessfully;
    }

    public void CloudCompleteFileReadAsync()
    {
        //Clear first one from queue if it isnt valid
        if (asyncLoadQueue[0].handle == SteamAPICall_t.Invalid)
        {
            // An entry with an invalid handle is dropped without calling its callbacks and without
            // starting the next read.
            asyncLoadQueue.RemoveAt(0);
            return;
        }

        Debug.LogFormat("OnFileReadAsyncReceived {0} bytes to read", asyncLoadQueue[0].totalFileSize);

        //Alloc a memory stream, use binary reader to read in data from buffer
        byte[] buffer = new byte[asyncLoadQueue[0].totalFileSize];
        // The buffer is sized from the size recorded when the read started, not from the byte
        // count Steam reports back.
        SteamRemoteStorage.FileReadAsyncComplete(asyncLoadQueue[0].handle, buffer, (uint)asyncLoadQueue[0].totalFileSize);
        MemoryStream buf = new MemoryStream(buffer);
        BinaryReader saveFileReader = new BinaryReader(buf);
        // Reverses the length-prefixed write in CloudSaveAsync, giving back the Base64 text of the
        // save.
        string json = saveFileReader.ReadString();
        Debug.LogFormat("Read in '{0}'", json);
        // Marks the read as finished so IsLoading is false below: a total of 120 makes sizeRead
        // 120 and the entry counts as done.
        asyncLoadQueue[0].AddBytesRead(asyncLoadQueue[0].totalFileSize);
        saveFileReader.Close();

        //Create the json file
        rwJSONObj saveFile = null;
        // A save already cached, for example one GetSaveFileAsync created because it was missing,
        // is updated in place so existing references see the cloud data; otherwise a new save
        // object is created and cached.
        if (saveFiles.TryGetValue(asyncLoadQueue[0].fileName, out saveFile))
        {
            saveFile.ReplaceDataWithBase64(json);
            saveFile.MarkAsSaved();
        }
        else
        {
            //Create the json page (since it should have failed when we didn't find the file initially)
            saveFile = rwJSONUtils.CreateJSONAt(GetSavePath(asyncLoadQueue[0].fileName), true);
            saveFile.ReplaceDataWithBase64(json);
            saveFile.MarkAsSaved();

            //New file so add it to our list
            saveFiles.Add(saveFile.GetFileName(), saveFile);
        }

        // Callbacks run while this entry is still at index 0; the next read starts only after it
        // is removed.
        if (!asyncLoadQueue[0].IsLoading())
        {
            asyncLoadQueue[0].DoCallback(saveFile);
            Debug.LogFormat("Async Load of {0} has completed - {1} file(s) left in load queue", asyncLoadQueue[0].fileName, asyncLoadQueue.Count - 1);
            asyncLoadQueue.RemoveAt(0);

            //File read in full, load up next in queue if we have items left
            if (asyncLoadQueue.Count >= 1)
            {
                CloudStartReadFileAsync();
            }
        }
    }

    public override void ClearAllAsyncRequests()
    {
        // If the head entry is mid-read, its Steam read is completed into a throwaway buffer
        // before the queue is dropped; queued callbacks are never called.
        if (asyncLoadQueue.Count > 0)
        {
            //Get the data of the current read to clear it from the servers queue
            if (asyncLoadQueue[0].IsLoading())
            {
                byte[] buffer = new byte[asyncLoadQueue[0].totalFileSize];
                SteamRemoteStorage.FileReadAsyncComplete(asyncLoadQueue[0].handle, buffer, (uint)asyncLoadQueue[0].totalFileSize);
            }

            asyncLoadQueue.Clear();
        }
    }
}
