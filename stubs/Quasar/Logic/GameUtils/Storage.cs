// Stand-in for part of the Quasar engine: the save-data storage (Quasar.GameUtils.Storage).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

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

    /// <summary>
    /// State kept per gamertag in one XML storage file each (prefix + gamertag + ".xml"): read when
    /// a player is first asked for, written through the queue after it changed.
    /// </summary>
    internal class PlayerFiles<T> where T : PlayerFiles<T>.State, new()
    {
        internal class State
        {
            public string Gamertag;
            public bool Dirty;
            public bool WritePosted;
        }

        readonly string prefix;
        readonly Action<XElement, T> load;
        readonly Func<T, XElement> save;
        readonly Dictionary<string, T> players = new Dictionary<string, T>();

        internal PlayerFiles(string prefix, Action<XElement, T> load, Func<T, XElement> save)
        {
            this.prefix = prefix;
            this.load = load;
            this.save = save;
        }

        internal T For(PlayerIndex player)
        {
            string gamertag = Quasar.GameUtils.Player.Player.GetPlayerName(player);
            T state;
            if (!players.TryGetValue(gamertag, out state))
            {
                state = new T { Gamertag = gamertag };
                players[gamertag] = state;
                StorageManager.Instance.Exec(Read, state, StorageManager.IOType.BlockingRead);
            }
            return state;
        }

        /// <summary>Posts a queued write for every gamertag whose state changed.</summary>
        internal void Update()
        {
            foreach (T state in players.Values)
            {
                if (!state.Dirty || state.WritePosted)
                    continue;
                state.Dirty = false;
                state.WritePosted = true;
                StorageManager.Instance.Post(Write, state, StorageManager.IOType.NonBlockingWrite, StorageManager.IOPriority.Low);
            }
        }

        /// <summary>The file of a gamertag, characters a file name cannot hold replaced by '_'.</summary>
        string FileFor(T state)
        {
            char[] name = (state.Gamertag ?? "").ToCharArray();
            char[] invalid = Path.GetInvalidFileNameChars();
            for (int i = 0; i < name.Length; i++)
            {
                if (Array.IndexOf(invalid, name[i]) >= 0)
                    name[i] = '_';
            }
            return prefix + new string(name) + ".xml";
        }

        void Read(IsolatedStorageFile container, object data)
        {
            T state = (T)data;
            if (container == null || !container.FileExists(FileFor(state)))
                return;
            using (Stream stream = container.OpenFile(FileFor(state), FileMode.Open, FileAccess.Read))
            {
                load(XDocument.Load(stream).Root, state);
            }
        }

        void Write(IsolatedStorageFile container, object data)
        {
            T state = (T)data;
            state.WritePosted = false;
            if (container == null)
                return;
            XElement root = save(state);
            using (Stream stream = container.OpenFile(FileFor(state), FileMode.Create))
            {
                new XDocument(root).Save(stream);
            }
        }
    }
}
