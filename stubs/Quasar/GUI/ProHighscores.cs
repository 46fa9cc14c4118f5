// Stand-in for the Quasar engine's high score list control: the records of a period, 15 rows in
// view; LB/RB change the period, Up/Down page the rows, Y jumps to the player's best, B cancels.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Scores;
using Quasar.GUI;
using Quasar.Input;

namespace Quasar.GameUtils.Template.Controls
{
    public class ProHighscores<T> : Control where T : XBLIGHighscore, new()
    {
        public const int RowsInView = 15;

        readonly XBLIGScoreManager<T> manager;
        List<T> records = new List<T>();

        public ProHighscores(XBLIGScoreManager<T> manager, Quasar.GUI.Layout layout)
        {
            this.manager = manager;
            Period = ScorePeriod.AllTime;
        }

        public override string ControlType { get { return "HighScores"; } }

        public event Action<ProHighscores<T>, PlayerIndex> OnCancel;

        /// <summary>The period whose records are listed.</summary>
        public ScorePeriod Period { get; private set; }

        /// <summary>Index in the period's records of the first row in view.</summary>
        public int FirstRow { get; private set; }

        /// <summary>How many records the period holds.</summary>
        public int Count { get { return records.Count; } }

        /// <summary>The record of a row in view (0..14), or null past the end.</summary>
        public T RowRecord(int row)
        {
            int i = FirstRow + row;
            return i >= 0 && i < records.Count ? records[i] : null;
        }

        public override void Update()
        {
            if (InputManager.MenuPrevPage())
                SetPeriod(((int)Period + 3) % 4);
            if (InputManager.MenuNextPage())
                SetPeriod(((int)Period + 1) % 4);
            records = manager.AggregateHighscores(Period);
            if (InputManager.MenuDownRepeat() && FirstRow + RowsInView < records.Count)
                FirstRow += RowsInView;
            if (InputManager.MenuUpRepeat())
                FirstRow = Math.Max(0, FirstRow - RowsInView);
            if (InputManager.MenuY())
            {
                string me = Quasar.GameUtils.Player.Player.GetPlayerName(PlayerIndex.One);
                int best = records.FindIndex(r => r.CompareGamer(me));
                if (best >= 0)
                    FirstRow = best / RowsInView * RowsInView;
            }
            if (FirstRow >= records.Count)
                FirstRow = 0;
            if (InputManager.MenuCancel() && OnCancel != null)
                OnCancel(this, PlayerIndex.One);
        }

        void SetPeriod(int period)
        {
            Period = (ScorePeriod)period;
            FirstRow = 0;
        }
    }
}
