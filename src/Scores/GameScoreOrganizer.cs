using Quasar.GameUtils.Scores;
using FiringRange.Scores;
using Microsoft.Xna.Framework;
using Quasar.Language;
using Quasar.GameUtils.Game;
using Quasar.Global;
using Quasar.GameUtils.Awards;

namespace FiringRange.Scores {
    internal class GameScoreOrganizer: SimpleScoreOrganizer<GameHighscore> {
        // Notifica al jugador (a los que tenga conectados, si el jugador es un invitado al hacer la puntuación no será notificado)
        // de que ha hecho puntuación. Mira si ha hecho récord, etc.
        public override void NotifyScores(PlayerIndex who) {
            // This is filled by BestEntry, but only the returned entry is used here.
            uint highScore;
            GameHighscore topScore=this.BestEntry(who, ScorePeriod.AllTime, false, out highScore);
            // If the player has no best entry, a generic message without score or level is sent
            // instead. The award is unlocked in either case.
            if(topScore!=null)
                PlatformInterface.Instance.SendToFriends(who, string.Format(LanguageManager.Texts["SCORE_NOTIFY_{0}_{1}"], GameMath.LongToString(topScore.Score), topScore.Level));
            else
                PlatformInterface.Instance.SendToFriends(who, LanguageManager.Texts["SCORE_NOTIFY"]);
            AwardManager.Instance.UnlockAward(who, GameAwards.CarePackage);
        }
    }
}
