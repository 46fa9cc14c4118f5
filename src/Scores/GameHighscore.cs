/*
 * A single high-score record carrying a level and a score on top of the base record's gamer, time
 * and local flag. It can be saved two ways: a text form, where the base fields come first and then
 * the level and score separated by ";", and a binary form, where the base fields are followed by
 * an Int32 level and an Int64 score. The checksum mixes score, level, time and gamer, and the
 * comparer orders records by score, then level, then the base ordering.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.XBLIG.Scores;

namespace FiringRange.Scores
{
    /// <summary>
    /// Game Highscore
    /// </summary>
    internal class GameHighscore : XBLIGHighscore, IComparable<GameHighscore>, IEquatable<GameHighscore>, ISimpleHighscore
    {
        private int level;
        public int Level { get { return this.level; } }

        private long score;
        public long Score { get { return this.score; } }

        /// <summary>
        /// For XML serializer
        /// </summary>
        public GameHighscore()
            : base()
        {
        }

        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="gamertag"></param>
        /// <param name="when"></param>
        /// <param name="IsLocal"></param>
        public GameHighscore(string gamertag, DateTime when, int level, long score, bool IsLocal)
            : base(gamertag, when, IsLocal)
        {
            this.level = level;
            this.score = score;
        }

        #region Decode / Encode & Serialization

        /// <summary>
        /// Appends after the base encoding. DoDecode reads level and score back from positions 2
        /// and 3, so the base text must keep exactly two fields in front of them.
        /// </summary>
        protected override void DoEncode(StringBuilder sb)
        {
            base.DoEncode(sb);

            sb.Append(";");
            sb.AppendNumber(this.level); // 2
            sb.Append(";");
            sb.AppendNumber(this.score); // 3
        }

        /// <summary>
        /// Checksum for records
        /// 
        /// WARNING:
        /// Any change here may influence DER of records!
        /// </summary>
        public override long CheckSum
        {
            get
            {
                // Integer arithmetic throughout. For example, score 700 at level 2 contributes 700
                // * 2 / 7 = 200 before the time and gamer terms are added.
                return this.score * this.level / 7 +
                       this.When.Ticks / 13687124537 +
                       this.Gamer.GetHashCode() / 4;
            }
        }

        protected override bool DoDecode(string[] data)
        {
            // The base decode is checked first, and a failure there rejects the record before the
            // level and score are parsed.
            bool checkSum =  base.DoDecode(data);

            if (!checkSum) return false;

            int additionalOffset = 2;
            // Needs at least four fields, two for the base and two added here. Anything shorter is
            // rejected.
            if (data.Length < additionalOffset + 2)
                return false;

            this.level = GameMath.ParseInt(data[additionalOffset]); //2

            this.score = GameMath.ParseLong(data[additionalOffset + 1]); //3

            return true;
        }

        public override void Write(BinaryWriter wr)
        {
            // Write and Read must keep the same order: base fields, then the Int32 level, then the
            // Int64 score.
            base.Write(wr);

            wr.Write(this.level);
            wr.Write(this.score);
        }

        public override bool Read(BinaryReader rd)
        {
            if (!base.Read(rd))
            {
                return false;
            }

            this.level = rd.ReadInt32();
            this.score = rd.ReadInt64();

            return true;
        }

        #endregion

        #region IComparable<GameHighscore> Members

        public int CompareTo(GameHighscore ghs)
        {
            // A null record compares as after this one, so records that exist sort ahead of null.
            if (ghs == null)
                return -1;

            // With ReverseOrder off, a higher score sorts first: when this score is larger the
            // result is -1. Ties on score fall through to level with the same rule, then to the
            // base comparison.
            if (ghs.score > this.score)
            {
                if (!Highscore.ReverseOrder)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            else if (ghs.score < this.score)
            {
                if (!Highscore.ReverseOrder)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }

            if (ghs.level > this.level)
            {
                if (!Highscore.ReverseOrder)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            else if (ghs.level < this.level)
            {
                if (!Highscore.ReverseOrder)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }

            return base.CompareTo(ghs);
        }

        public bool Equals(GameHighscore whs)
        {
            if (whs == null)
                return false;

            // Level and score are compared before the base equality check is reached.
            return whs.level == this.level &&
                whs.score == this.score &&
                base.Equals(whs);
        }

        #endregion
    }
}
