// Stand-in for part of the Quasar engine: awards (Quasar.GameUtils.Awards), read from the game's
// Content/Awards.xml and kept per gamertag in storage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Storage;
using Quasar.Global;

namespace Quasar.GameUtils.Awards
{
    /// <summary>
    /// The awards of Content/Awards.xml (&lt;Award id="..." [target="n"]/&gt;). UnlockAward unlocks once
    /// per player and prints "award unlocked: &lt;id&gt;"; IncAwardProgress counts one and unlocks at the
    /// target (1 when the award has none). Each gamertag's state is the storage file
    /// awards_&lt;gamertag&gt;.xml; Update writes the changed ones.
    /// </summary>
    public class AwardManager
    {
        static AwardManager instance;

        readonly List<string> ids = new List<string>();
        readonly Dictionary<string, int> targets = new Dictionary<string, int>();
        readonly PlayerFiles<PlayerAwards> players = new PlayerFiles<PlayerAwards>("awards_", Read, Write);

        class PlayerAwards : PlayerFiles<PlayerAwards>.State
        {
            public readonly Dictionary<string, int> Progress = new Dictionary<string, int>();
            public readonly HashSet<string> Unlocked = new HashSet<string>();
        }

        AwardManager()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Content", "Awards.xml");
            try
            {
                foreach (XElement award in XDocument.Load(path).Root.Elements("Award"))
                {
                    string id = award.GetAttribute("id");
                    if (id.Length == 0 || targets.ContainsKey(id))
                        continue;
                    ids.Add(id);
                    targets[id] = award.HasAttribute("target") ? Math.Max(1, award.ParseIntAttribute("target")) : 1;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("awards: cannot read " + path + " (" + e.Message + ")");
            }
        }

        public static AwardManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Makes Instance; PlatformInterface.InitAwardManager calls it at every start, so each start
        /// reads the saved awards afresh.
        /// </summary>
        internal static void Create()
        {
            instance = new AwardManager();
        }

        public void UnlockAward(PlayerIndex player, string awardId)
        {
            PlayerAwards state = StateFor(player);
            if (!state.Unlocked.Add(awardId))
                return;
            state.Dirty = true;
            Console.WriteLine("award unlocked: " + awardId);
        }

        public void IncAwardProgress(PlayerIndex player, string awardId)
        {
            PlayerAwards state = StateFor(player);
            if (state.Unlocked.Contains(awardId))
                return;

            int progress;
            state.Progress.TryGetValue(awardId, out progress);
            progress++;
            state.Progress[awardId] = progress;
            state.Dirty = true;

            if (progress >= TargetOf(awardId))
                UnlockAward(player, awardId);
        }

        /// <summary>Posts a queued write for every gamertag whose awards changed.</summary>
        public void Update()
        {
            players.Update();
        }

        /// <summary>
        /// Every award of Awards.xml in file order with its state for the player: "unlocked",
        /// "locked", or "n/target" for a progress award not yet unlocked.
        /// </summary>
        internal IEnumerable<KeyValuePair<string, string>> Describe(PlayerIndex player)
        {
            PlayerAwards state = StateFor(player);
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            foreach (string id in ids)
            {
                string text;
                if (state.Unlocked.Contains(id))
                {
                    text = "unlocked";
                }
                else if (targets[id] > 1)
                {
                    int progress;
                    state.Progress.TryGetValue(id, out progress);
                    text = progress + "/" + targets[id];
                }
                else
                {
                    text = "locked";
                }
                list.Add(new KeyValuePair<string, string>(id, text));
            }
            return list;
        }

        int TargetOf(string awardId)
        {
            int target;
            return targets.TryGetValue(awardId, out target) ? target : 1;
        }

        PlayerAwards StateFor(PlayerIndex player)
        {
            return players.For(player);
        }

        static void Read(XElement root, PlayerAwards state)
        {
            foreach (XElement award in root.Elements("Award"))
            {
                string id = award.GetAttribute("id");
                if (id.Length == 0)
                    continue;
                if (award.ParseBoolAttribute("unlocked"))
                    state.Unlocked.Add(id);
                if (award.HasAttribute("progress"))
                    state.Progress[id] = award.ParseIntAttribute("progress");
            }
        }

        static XElement Write(PlayerAwards state)
        {
            XElement root = new XElement("Awards");
            root.SetAttribute("gamertag", state.Gamertag);
            HashSet<string> written = new HashSet<string>();
            foreach (string id in state.Unlocked)
                written.Add(id);
            foreach (string id in state.Progress.Keys)
                written.Add(id);
            foreach (string id in written)
            {
                XElement award = new XElement("Award");
                award.SetAttribute("id", id);
                if (state.Unlocked.Contains(id))
                    award.SetAttribute("unlocked", "true");
                int progress;
                if (state.Progress.TryGetValue(id, out progress))
                    award.SetLongAttribute("progress", progress);
                root.Add(award);
            }
            return root;
        }
    }
}
