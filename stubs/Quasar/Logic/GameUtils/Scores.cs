// Stand-in for part of the Quasar engine: high score records, their organizer and manager, with
// storage and the peer-to-peer score exchange (Quasar.GameUtils.Scores).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Storage;
using Quasar.Global;

namespace Quasar.GameUtils.Scores
{
    public enum ScorePeriod
    {
        AllTime = 0,
        Alltime = 0,
        Monthly = 1,
        Weekly = 2,
        Daily = 3
    }

    /// <summary>A record with a score and a level.</summary>
    public interface ISimpleHighscore
    {
        long Score { get; }

        int Level { get; }
    }

    /// <summary>
    /// A score record: gamer and date, plus the subclass's fields. Encoded as ';'-separated fields
    /// (0 gamer, 1 date in ticks, then the subclass's) followed by a checksum field.
    /// </summary>
    public abstract class Highscore
    {
        protected Highscore()
        {
            Gamer = "";
        }

        protected Highscore(string gamer, DateTime when, bool isLocal)
        {
            Gamer = gamer ?? "";
            When = when;
            IsLocal = isLocal;
        }

        /// <summary>False: a higher score ranks first.</summary>
        public static bool ReverseOrder { get; internal set; }

        public string Gamer { get; private set; }

        public DateTime When { get; private set; }

        /// <summary>Made on this machine (not received from a peer).</summary>
        public bool IsLocal { get; internal set; }

        /// <summary>A sample record; never saved nor sent.</summary>
        public bool IsFake { get; set; }

        public virtual long CheckSum
        {
            get { return TextChecksum(Gamer) ^ When.Ticks; }
        }

        public bool CompareGamer(string gamertag)
        {
            return string.Equals(Gamer, gamertag, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Earlier records first, then by gamer.</summary>
        public int CompareTo(Highscore other)
        {
            if (other == null)
                return -1;
            int byDate = When.CompareTo(other.When);
            if (byDate != 0)
                return byDate;
            return string.CompareOrdinal(Gamer, other.Gamer);
        }

        /// <summary>Same gamer and same date.</summary>
        public bool Equals(Highscore other)
        {
            return other != null && Gamer == other.Gamer && When == other.When;
        }

        /// <summary>DoEncode's fields, then ';' and the checksum of the text before it.</summary>
        internal string Encode()
        {
            StringBuilder sb = new StringBuilder();
            DoEncode(sb);
            string body = sb.ToString();
            return body + ";" + TextChecksum(body).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Splits the fields, DoDecode, then checks the checksum; false on a bad record.</summary>
        internal bool Decode(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            int cut = text.LastIndexOf(';');
            if (cut <= 0)
                return false;
            string body = text.Substring(0, cut);

            try
            {
                if (!DoDecode(body.Split(';')))
                    return false;
            }
            catch (Exception)
            {
                return false;
            }

            long checksum;
            if (!long.TryParse(text.Substring(cut + 1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out checksum))
                return false;
            return checksum == TextChecksum(body);
        }

        /// <summary>Writes field 0 (gamer) and field 1 (date in ticks).</summary>
        protected virtual void DoEncode(StringBuilder sb)
        {
            sb.Append(Gamer);
            sb.Append(";");
            sb.AppendNumber(When.Ticks);
        }

        /// <summary>Reads fields 0 and 1; false when they are missing or bad.</summary>
        protected virtual bool DoDecode(string[] data)
        {
            if (data == null || data.Length < 2 || data[0].Length == 0)
                return false;
            long ticks;
            if (!long.TryParse(data[1], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out ticks))
                return false;
            if (ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
                return false;
            Gamer = data[0];
            When = new DateTime(ticks);
            return true;
        }

        /// <summary>The base fields: gamer, date in ticks, local flag.</summary>
        public virtual void Write(BinaryWriter writer)
        {
            writer.Write(Gamer);
            writer.Write(When.Ticks);
            writer.Write(IsLocal);
        }

        /// <summary>Reads what Write wrote; false when the data is short or bad.</summary>
        public virtual bool Read(BinaryReader reader)
        {
            try
            {
                string gamer = reader.ReadString();
                long ticks = reader.ReadInt64();
                bool isLocal = reader.ReadBoolean();
                if (ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
                    return false;
                Gamer = gamer;
                When = new DateTime(ticks);
                IsLocal = isLocal;
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>64-bit FNV-1a of the text: the same in every process.</summary>
        internal static long TextChecksum(string text)
        {
            ulong hash = 14695981039346656037UL;
            foreach (char c in text ?? "")
            {
                hash ^= c;
                hash *= 1099511628211UL;
            }
            return (long)hash;
        }
    }

    public class XBLIGHighscore : Highscore
    {
        public XBLIGHighscore()
        {
        }

        public XBLIGHighscore(string gamertag, DateTime when, bool isLocal)
            : base(gamertag, when, isLocal)
        {
        }
    }

    /// <summary>A game's running score.</summary>
    public class SingleScoreManager
    {
        public long Score { get; private set; }

        public void AddScore(long score)
        {
            Score += score;
        }
    }

    /// <summary>
    /// Ranks the records of its manager. Positions are zero-based. The sign-in stand-in has no
    /// friends, so a player's "friends" records are the player's own.
    /// </summary>
    public class SimpleScoreOrganizer<T> where T : Highscore, new()
    {
        internal XBLIGScoreManager<T> Manager { get; set; }

        /// <summary>Called after a player's new personal best.</summary>
        public virtual void NotifyScores(PlayerIndex player)
        {
        }

        /// <summary>The player's best record of the period (default when none) and its position there.</summary>
        public T BestEntry(PlayerIndex player, ScorePeriod period, bool flag, out uint position)
        {
            string gamertag = Quasar.GameUtils.Player.Player.GetPlayerName(player);
            List<T> records = Manager.AggregateHighscores(period);
            for (int i = 0; i < records.Count; i++)
            {
                if (records[i].CompareGamer(gamertag))
                {
                    position = (uint)i;
                    return records[i];
                }
            }
            position = 0;
            return default(T);
        }

        public int PositionForScore(long score)
        {
            return PositionForScore(score, ScorePeriod.AllTime);
        }

        /// <summary>How many records of the period score higher.</summary>
        public int PositionForScore(long score, ScorePeriod period)
        {
            return CountBetter(Manager.AggregateHighscores(period), score);
        }

        public int FriendsPositionForScore(PlayerIndex player, long score)
        {
            return CountBetter(OwnRecords(player), score);
        }

        /// <summary>Fills the list with the player's records, best first; returns the count.</summary>
        public int GetFriendHighScores(List<T> list, PlayerIndex player)
        {
            list.Clear();
            list.AddRange(OwnRecords(player));
            return list.Count;
        }

        List<T> OwnRecords(PlayerIndex player)
        {
            string gamertag = Quasar.GameUtils.Player.Player.GetPlayerName(player);
            return Manager.AggregateHighscores(ScorePeriod.AllTime).FindAll(r => r.CompareGamer(gamertag));
        }

        static int CountBetter(List<T> records, long score)
        {
            int count = 0;
            foreach (T record in records)
            {
                long other = XBLIGScoreManager<T>.ScoreOf(record);
                if (Highscore.ReverseOrder ? other < score : other > score)
                    count++;
            }
            return count;
        }
    }

    /// <summary>
    /// Keeps every record; reads them from storage (highscores.dat) when made and writes them on
    /// Save. While Enabled and FIRINGRANGE_PEERS names a folder, every 5 s of Timer.DefaultTimer
    /// Update writes the local records to &lt;pid&gt;-&lt;n&gt;.scores there (n tells the managers of
    /// one process apart), one Encode() per line, and adds the valid records of the other files as
    /// non-local ones; Save writes that file too, so a game that ends still shares its last records.
    /// </summary>
    public class XBLIGScoreManager<T> where T : Highscore, new()
    {
        const string FileName = "highscores.dat";
        const string PeersVariable = "FIRINGRANGE_PEERS";
        const long ExchangeInterval = 5000;

        static int managersMade;

        readonly List<T> records = new List<T>();
        readonly string peerFileName;
        long lastExchange;

        public XBLIGScoreManager(SimpleScoreOrganizer<T> organizer)
        {
            ScoreOrganizer = organizer;
            organizer.Manager = this;
            peerFileName = Environment.ProcessId.ToString(CultureInfo.InvariantCulture) + "-" + (++managersMade).ToString(CultureInfo.InvariantCulture) + ".scores";
            StorageManager.Instance.Exec(ReadRecords, null, StorageManager.IOType.BlockingRead);
        }

        public SimpleScoreOrganizer<T> ScoreOrganizer { get; private set; }

        public bool Enabled { get; set; }

        /// <summary>Adds a record; with notify, a new personal best of a signed-in player calls NotifyScores.</summary>
        public void AddScore(T score, bool notify)
        {
            T added = score;
            bool best = true;
            foreach (T record in records)
            {
                if (record.CompareGamer(added.Gamer) && Comparer<T>.Default.Compare(score, record) >= 0)
                {
                    best = false;
                    break;
                }
            }

            records.Add(score);

            if (notify && best)
            {
                for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
                {
                    if (added.CompareGamer(Quasar.GameUtils.Player.Player.GetPlayerName(p)))
                    {
                        ScoreOrganizer.NotifyScores(p);
                        break;
                    }
                }
            }
        }

        /// <summary>Adds a local record and announces it when it is the gamer's best.</summary>
        public void SetNewScore(T score)
        {
            score.IsLocal = true;
            AddScore(score, true);
        }

        public virtual void Update()
        {
            if (!Enabled)
                return;
            long now = Timer.DefaultTimer.TotalTime;
            if (now - lastExchange < ExchangeInterval)
                return;
            lastExchange = now;
            ExchangeWithPeers(true);
        }

        /// <summary>The records of the period (Monthly, Weekly, Daily: the last 30, 7, 1 days), best first.</summary>
        public List<T> AggregateHighscores(ScorePeriod period)
        {
            List<T> result;
            if (period == ScorePeriod.AllTime)
            {
                result = new List<T>(records);
            }
            else
            {
                int days = period == ScorePeriod.Monthly ? 30 : period == ScorePeriod.Weekly ? 7 : 1;
                DateTime since = DateTime.Now.AddDays(-days);
                result = records.FindAll(r => r.When >= since);
            }
            result.Sort(Comparer<T>.Default);
            return result;
        }

        /// <summary>Writes every record but the sample ones to storage now; while Enabled, sends the local ones to the peers.</summary>
        public void Save()
        {
            StorageManager.Instance.Post(WriteRecords, null, StorageManager.IOType.BlockingWrite, StorageManager.IOPriority.Low);
            if (Enabled)
                ExchangeWithPeers(false);
        }

        internal static long ScoreOf(T record)
        {
            ISimpleHighscore simple = record as ISimpleHighscore;
            return simple == null ? 0 : simple.Score;
        }

        void ReadRecords(IsolatedStorageFile container, object data)
        {
            if (container == null || !container.FileExists(FileName))
                return;

            using (Stream stream = container.OpenFile(FileName, FileMode.Open, FileAccess.Read))
            using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8))
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    T record = new T();
                    if (!record.Read(reader))
                        break;
                    records.Add(record);
                }
            }
        }

        void WriteRecords(IsolatedStorageFile container, object data)
        {
            if (container == null)
                return;

            List<T> kept = records.FindAll(r => !r.IsFake);
            using (Stream stream = container.OpenFile(FileName, FileMode.Create))
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(kept.Count);
                foreach (T record in kept)
                    record.Write(writer);
            }
        }

        void ExchangeWithPeers(bool receive)
        {
            string folder = Environment.GetEnvironmentVariable(PeersVariable);
            if (string.IsNullOrEmpty(folder))
                return;

            try
            {
                Directory.CreateDirectory(folder);
                string own = Path.GetFullPath(Path.Combine(folder, peerFileName));

                List<string> lines = new List<string>();
                foreach (T record in records)
                {
                    if (record.IsLocal && !record.IsFake)
                        lines.Add(record.Encode());
                }
                File.WriteAllLines(own, lines);
                if (!receive)
                    return;

                foreach (string file in Directory.GetFiles(folder, "*.scores"))
                {
                    if (Path.GetFullPath(file) == own)
                        continue;
                    foreach (string line in File.ReadAllLines(file))
                        TakePeerRecord(line);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("scores: peer exchange failed (" + e.Message + ")");
            }
        }

        void TakePeerRecord(string line)
        {
            T record = new T();
            if (!record.Decode(line.Trim()))
                return;
            record.IsLocal = false;

            foreach (T held in records)
            {
                if (EqualityComparer<T>.Default.Equals(held, record))
                    return;
            }
            records.Add(record);
        }
    }
}
