// Stand-in for part of the Quasar engine: player stats (Quasar.GameUtils.Stats), kept per gamertag
// in storage.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Storage;
using Quasar.Global;

namespace Quasar.GameUtils.Stats
{
    /// <summary>
    /// Counters by key, and pairs (value of total) shown as a percentage. Each gamertag's stats are
    /// the storage file stats_&lt;gamertag&gt;.xml; Update writes the changed ones.
    /// </summary>
    public class StatsManager
    {
        static StatsManager instance;

        readonly PlayerFiles<PlayerStats> players = new PlayerFiles<PlayerStats>("stats_", Read, Write);

        class Stat
        {
            public long Value;
            public long Total;
            public bool IsPair;
        }

        class PlayerStats : PlayerFiles<PlayerStats>.State
        {
            public readonly List<string> Keys = new List<string>();
            public readonly Dictionary<string, Stat> Values = new Dictionary<string, Stat>();
        }

        public static StatsManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new StatsManager();
                return instance;
            }
        }

        /// <summary>Adds 1.</summary>
        public void IncStatProgress(PlayerIndex player, string statId)
        {
            IncStatProgress(player, statId, 1L);
        }

        public void IncStatProgress(PlayerIndex player, string statId, long amount)
        {
            StatFor(player, statId).Value += amount;
        }

        /// <summary>Adds to a pair, e.g. 30 hits of 40 shots adds 30 and 40.</summary>
        public void IncStatProgress(PlayerIndex player, string statId, int value, int total)
        {
            Stat stat = StatFor(player, statId);
            stat.IsPair = true;
            stat.Value += value;
            stat.Total += total;
        }

        /// <summary>Replaces the value.</summary>
        public void SetStatProgress(PlayerIndex player, string statId, long value)
        {
            StatFor(player, statId).Value = value;
        }

        /// <summary>Posts a queued write for every gamertag whose stats changed.</summary>
        public void Update()
        {
            players.Update();
        }

        /// <summary>
        /// Every stat recorded for the player, in the order first recorded, with its value: a number,
        /// or for a pair its percentage with one decimal ("75.0%"; "--%" when the total is 0).
        /// </summary>
        internal IEnumerable<KeyValuePair<string, string>> Describe(PlayerIndex player)
        {
            PlayerStats state = StateFor(player);
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            foreach (string key in state.Keys)
            {
                Stat stat = state.Values[key];
                string text;
                if (!stat.IsPair)
                {
                    text = stat.Value.ToString(CultureInfo.InvariantCulture);
                }
                else if (stat.Total == 0)
                {
                    text = "--%";
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendNumber(stat.Value * 100f / stat.Total, 1);
                    sb.Append("%");
                    text = sb.ToString();
                }
                list.Add(new KeyValuePair<string, string>(key, text));
            }
            return list;
        }

        Stat StatFor(PlayerIndex player, string statId)
        {
            PlayerStats state = StateFor(player);
            state.Dirty = true;
            Stat stat;
            if (!state.Values.TryGetValue(statId, out stat))
            {
                stat = new Stat();
                state.Values[statId] = stat;
                state.Keys.Add(statId);
            }
            return stat;
        }

        PlayerStats StateFor(PlayerIndex player)
        {
            return players.For(player);
        }

        static void Read(XElement root, PlayerStats state)
        {
            foreach (XElement element in root.Elements("Stat"))
            {
                string key = element.GetAttribute("id");
                if (key.Length == 0 || state.Values.ContainsKey(key))
                    continue;
                Stat stat = new Stat();
                stat.Value = element.ParseLongAttribute("value");
                stat.IsPair = element.HasAttribute("total");
                stat.Total = element.ParseLongAttribute("total");
                state.Values[key] = stat;
                state.Keys.Add(key);
            }
        }

        static XElement Write(PlayerStats state)
        {
            XElement root = new XElement("Stats");
            root.SetAttribute("gamertag", state.Gamertag);
            foreach (string key in state.Keys)
            {
                Stat stat = state.Values[key];
                XElement element = new XElement("Stat");
                element.SetAttribute("id", key);
                element.SetLongAttribute("value", stat.Value);
                if (stat.IsPair)
                    element.SetLongAttribute("total", stat.Total);
                root.Add(element);
            }
            return root;
        }
    }
}
