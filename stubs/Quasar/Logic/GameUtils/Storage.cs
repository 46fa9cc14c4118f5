// Stand-in for part of the Quasar engine: the save-data storage (Quasar.GameUtils.Storage).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;

namespace Quasar.GameUtils.Storage
{
    /// <summary>A storage job: gets the container (null when there is none) and the data posted with it.</summary>
    public delegate void StorageOperation(IsolatedStorageFile container, object data);

    /// <summary>
    /// Runs storage jobs on the user's isolated store. Reads and blocking writes run at once;
    /// non-blocking writes wait in a queue that the frame loop runs (RunQueue) while SaveEnabled,
    /// and that SaveNow runs at once.
    /// </summary>
    public class StorageManager
    {
        public enum IOType
        {
            BlockingWrite,
            NonBlockingWrite,
            BlockingRead
        }

        public enum IOPriority
        {
            Low
        }

        static readonly StorageManager instance = new StorageManager();

        readonly List<KeyValuePair<StorageOperation, object>> queue = new List<KeyValuePair<StorageOperation, object>>();
        IsolatedStorageFile container;
        bool containerOpened;

        StorageManager()
        {
            SaveEnabled = true;
        }

        public static StorageManager Instance
        {
            get { return instance; }
        }

        /// <summary>While false, queued writes wait (blocking ones still run).</summary>
        public bool SaveEnabled { get; set; }

        IsolatedStorageFile Container
        {
            get
            {
                if (!containerOpened)
                {
                    containerOpened = true;
                    try
                    {
                        container = IsolatedStorageFile.GetUserStoreForApplication();
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("storage: no user store (" + e.Message + ")");
                    }
                }
                return container;
            }
        }

        /// <summary>Runs op(container, data) now.</summary>
        public void Exec(StorageOperation operation, object data, IOType type)
        {
            Run(operation, data);
        }

        /// <summary>BlockingWrite and BlockingRead run now; NonBlockingWrite is queued.</summary>
        public void Post(StorageOperation operation, object data, IOType type, IOPriority priority)
        {
            if (type == IOType.NonBlockingWrite)
                queue.Add(new KeyValuePair<StorageOperation, object>(operation, data));
            else
                Run(operation, data);
        }

        /// <summary>Runs every queued write now, whatever SaveEnabled says.</summary>
        public void SaveNow()
        {
            while (queue.Count > 0)
            {
                KeyValuePair<StorageOperation, object> job = queue[0];
                queue.RemoveAt(0);
                Run(job.Key, job.Value);
            }
        }

        /// <summary>Called by the frame loop every frame: runs the queued writes when saving is enabled.</summary>
        internal void RunQueue()
        {
            if (SaveEnabled)
                SaveNow();
        }

        /// <summary>A storage file name for one gamertag, e.g. ("awards_", "Player1", ".xml") → awards_Player1.xml.</summary>
        internal static string PlayerFileName(string prefix, string gamertag, string extension)
        {
            char[] name = (gamertag ?? "").ToCharArray();
            char[] invalid = Path.GetInvalidFileNameChars();
            for (int i = 0; i < name.Length; i++)
            {
                if (Array.IndexOf(invalid, name[i]) >= 0)
                    name[i] = '_';
            }
            return prefix + new string(name) + extension;
        }

        void Run(StorageOperation operation, object data)
        {
            try
            {
                operation(Container, data);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("storage: " + e.Message);
            }
        }
    }
}
