/*
 * Runs the timed rounds of the shooting stage. It picks each round's weapon, target mix, lifespan
 * and score goal, spawns targets during Update, and keeps the score and hit statistics. The Stage
 * raises broken-target, missed-shot and expired-target events, and this class handles them to
 * score, adjust the combo and free spawn slots. Callers prepare a round with PrepareNextRound or
 * RetryRound, then call StartRound to reset slots and timing, then call Update each frame. When
 * the round duration elapses, EndRound decides pass or fail and hands control back to the stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quasar.GameUtils.Logic;
using Quasar.Global;
using Microsoft.Xna.Framework;

namespace FiringRange.Logic.Stage
{
    class TargetManager
    {
        Stage stage;

        /// <summary>
        /// Raised when the round score crosses the goal from below; the argument is true only for
        /// the first crossing since the last PrepareRound.
        /// </summary>
        public event Action<bool> OnScoreGoalAchieved;

        public int CurrentRound { get { return currentRound; } }
        public int CurrentCombo { get { return currentCombo; } }
        public int RoundScore { get { return roundScore; } }
        public bool RoundPassed { get { return roundPassed; } }
        public long RoundStartTime { get { return roundStartTime; } }
        public int TargetsMissed { get { return targetsMissed; } }
        public int TargetsHit { get { return targetsHit; } }
        public int MaxCombo { get { return maxCombo; } }
        public int BullseyeHits { get { return bullseyeHits; } }
        public int ShotsFired { get { return shotsFired; } }
        public int ShotsMissed { get { return shotsMissed; } }
        /// <summary>
        /// Remaining round time is clamped at 0, so it never goes negative once the round runs past
        /// its duration.
        /// </summary>
        public int RoundTimeleft { get { return Math.Max(0, (int)(GameGlobals.RoundDuration - stage.Timer.TimeSince(roundStartTime))); } }
        public RoundDescription CurrentRoundDescription { get { return currentRoundDescription; } }

        #region Round variables

        private int currentRound;
        private int currentCombo;
        /// <summary>
        /// Starts at 1 and is reset to 1 each round, so the reported maximum combo is at least 1
        /// even with no bullseyes.
        /// </summary>
        private int maxCombo = 1;
        private int roundScore;
        private bool roundPassed;
        private long roundStartTime;

        /// <summary>
        /// Time of the last spawn; Update waits at least 500 after it before spawning again.
        /// </summary>
        private long lastTargetSpawn;

        private int targetsMissed;
        private int targetsHit;
        private int bullseyeHits;
        private int shotsFired;
        private int shotsMissed;

        private RoundDescription currentRoundDescription;

        #endregion

        #region Spawning variables

        /// <summary>
        /// Free spawn slots. Each slot moves a target nearer than its nominal distance, and broken
        /// or expired targets push their slot back here.
        /// </summary>
        Stack<int> slots = new Stack<int>(10);
        /// <summary>
        /// Times at which targets left play, oldest first. Update spawns only once 1000 has passed
        /// since the oldest pending removal, and it consumes one entry per spawn.
        /// </summary>
        Queue<long> removedTargets = new Queue<long>(10);

        /// <summary>
        /// Subscribes to the stage's events so that each hit, miss and expiry on that stage is
        /// counted here.
        /// </summary>
        public TargetManager(Stage stage)
        {
            this.stage = stage;
            stage.OnTargetBroken += new Action<Stage, Target, Vector3, bool>(OnTargetBroken);
            stage.OnShotMissed += new Action<Stage>(OnShotMissed);
            stage.OnTargetTimeExceeded += new Action<Stage, Target>(stage_OnTargetTimeExceeded);
        }

        private void EndRound()
        {
            // Reaching the goal exactly counts as passing.
            roundPassed = roundScore >= currentRoundDescription.TargetScore;
            
            stage.EndRound();
        }


        /// <summary>
        /// The round number advances only after a passed round, so a failed round is replayed with
        /// the same description.
        /// </summary>
        public void PrepareNextRound()
        {
            if (roundPassed)
                currentRound++;
            PrepareRound();
        }

        public void RetryRound()
        {
            PrepareRound();
        }

        /// <summary>
        /// Rebuilds the description and resets the per-round counters. Slots, the removal queue and
        /// the start time are reset separately by StartRound.
        /// </summary>
        private void PrepareRound()
        {
            currentRoundDescription = GetRoundDescription(currentRound);
            roundScore = 0;
            currentCombo = 0;
            targetsMissed = 0;
            shotsMissed = 0;
            shotsFired = 0;
            maxCombo = 1;
            bullseyeHits = 0;
            targetsHit = 0;


            firstTimeGoalAchieved = true;
        }

        /// <summary>
        /// One kind of target a phase can spawn: its motion type, base distance band and size.
        /// </summary>
        public struct TargetConfiguration
        {
            public TargetDistance TargetDistance;
            public TargetTypes TargetType;
            public Target.TargetSize TargetSize;

            public TargetConfiguration(TargetTypes targetType, TargetDistance targetDistance, Target.TargetSize targetSize)
            {
                TargetDistance = targetDistance;
                TargetType = targetType;
                TargetSize = targetSize;
            }
        }
        /// <summary>
        /// Holds what a round needs: the weapon, how many targets may be up at once, how long each
        /// lives, the score goal, and a list of phases keyed by the fraction of round time from
        /// which each becomes available.
        /// </summary>
        public class RoundDescription
        {
            private Weapon.WeaponTypes weapon;
            public Weapon.WeaponTypes Weapon { get { return weapon; } }

            private List<KeyValuePair<float, TargetConfiguration>> phases = new List<KeyValuePair<float, TargetConfiguration>>(3);
            public List<KeyValuePair<float, TargetConfiguration>> Phases { get { return phases; } }

            public void AddPhase(float progress, TargetConfiguration configuration)
            {
                phases.Add(new KeyValuePair<float, TargetConfiguration>(progress, configuration));
            }

            /// <summary>
            /// Appends every phase whose start fraction is at or below progress, so earlier
            /// configurations stay in the pool. With starts 0, 0.33 and 0.66, a progress of 0.5
            /// yields the first two.
            /// </summary>
            public void GetPhases(List<TargetConfiguration> list, float progress)
            {
                foreach (var entry in phases)
                    if (entry.Key <= progress)
                        list.Add(entry.Value);
            }

            private int simultaneousTargets;

            private int targetLifespan;
            public int TargetLifespan { get { return targetLifespan; } }

            private int targetScore;
            public int TargetScore { get { return targetScore; } }

            public int SimultaneousTargets { get { return simultaneousTargets; } }

            public RoundDescription(Weapon.WeaponTypes weapon, int simultaneousTargets, int targetLifespan, int targetScore)
            {
                this.weapon = weapon;
                this.targetLifespan = targetLifespan;
                this.simultaneousTargets = simultaneousTargets;
                this.targetScore = targetScore;
            }
        }

        public enum TargetDistance
        {
            Near, Medium, Far
        }

        public enum TargetTypes
        {
            Standard,
            Approaching,
            SideMovement,
            Distancing
        }

        private RoundDescription GetRoundDescription(int currentRound)
        {
            // Every six rounds the six-round layout repeats with a higher difficulty level.
            var difficulty = currentRound / 6;

            // Layouts that do not set a count keep one simultaneous target.
            int simultaneousTargets = 1, targetLifespan;

            var weaponType = Weapon.WeaponTypes.Pistol;
            TargetConfiguration tc1, tc2, tc3;

            switch (currentRound % 6)
            {
                case 0:
                default:
                    tc1 = new TargetConfiguration(TargetTypes.Standard, TargetDistance.Near, Target.TargetSize.Standard);
                    tc2 = new TargetConfiguration(TargetTypes.SideMovement, TargetDistance.Near, Target.TargetSize.Standard);
                    tc3 = new TargetConfiguration(TargetTypes.Approaching, TargetDistance.Medium, Target.TargetSize.Standard);
                    break;

                case 1:
                    weaponType = Weapon.WeaponTypes.SMG;
                    tc1 = new TargetConfiguration(TargetTypes.SideMovement, TargetDistance.Near, Target.TargetSize.Standard);
                    tc2 = new TargetConfiguration(TargetTypes.Approaching, TargetDistance.Medium, Target.TargetSize.Standard);
                    tc3 = new TargetConfiguration(TargetTypes.Standard, TargetDistance.Medium, Target.TargetSize.Standard);
                    simultaneousTargets = 1 + 2;
                    break;

                case 2:
                    weaponType = Weapon.WeaponTypes.AssaultRifle;

                    tc1 = new TargetConfiguration(TargetTypes.Approaching, TargetDistance.Medium, Target.TargetSize.Small);
                    tc2 = new TargetConfiguration(TargetTypes.SideMovement, TargetDistance.Medium, Target.TargetSize.Standard);
                    tc3 = new TargetConfiguration(TargetTypes.Approaching, TargetDistance.Far, Target.TargetSize.Standard);
                    simultaneousTargets = 1 + 1;
                    break;

                case 3:
                    weaponType = Weapon.WeaponTypes.Pistol;
                    tc1 = new TargetConfiguration(TargetTypes.Standard, TargetDistance.Near, Target.TargetSize.Small);
                    tc2 = new TargetConfiguration(TargetTypes.SideMovement, TargetDistance.Medium, Target.TargetSize.Standard);
                    tc3 = new TargetConfiguration(TargetTypes.Approaching, TargetDistance.Far, Target.TargetSize.Standard);
                    break;

                case 4:
                    weaponType = Weapon.WeaponTypes.SMG;
                    tc1 = new TargetConfiguration(TargetTypes.SideMovement, TargetDistance.Near, Target.TargetSize.Small);
                    tc2 = new TargetConfiguration(TargetTypes.Approaching, TargetDistance.Medium, Target.TargetSize.Standard);
                    tc3 = new TargetConfiguration(TargetTypes.Distancing, TargetDistance.Near, Target.TargetSize.Standard);
                    simultaneousTargets = 1 + 2;
                    break;

                case 5:
                    weaponType = Weapon.WeaponTypes.AssaultRifle;
                    tc1 = new TargetConfiguration(TargetTypes.Approaching, TargetDistance.Far, Target.TargetSize.Small);
                    tc2 = new TargetConfiguration(TargetTypes.Standard, TargetDistance.Far, Target.TargetSize.Small);
                    tc3 = new TargetConfiguration(TargetTypes.SideMovement, TargetDistance.Far, Target.TargetSize.Standard);
                    simultaneousTargets = 1 + 1;
                    break;
            }

            // Lifespan drops by a fifth per difficulty level, and SMG rounds get half again as
            // long. For round 7 (difficulty 1, SMG layout) this gives 4000 × 0.8 = 3200, then ×
            // 1.5 = 4800.
            targetLifespan = (int)(4000 * Math.Pow(0.8f, difficulty));
            if (weaponType == Weapon.WeaponTypes.SMG)
                targetLifespan = (int)(targetLifespan * 1.5f);

            // The goal grows linearly: round 0 needs 5000 and round 7 needs 40000.
            var targetScore = (currentRound + 1) * 5000;

            var rd = new RoundDescription(weaponType, simultaneousTargets, targetLifespan, targetScore);
            // Phases open at the start of the round, at a third of it and at two thirds.
            rd.AddPhase(0f, tc1);
            rd.AddPhase(0.33f, tc2);
            rd.AddPhase(0.66f, tc3);

            return rd;
        }

        #endregion

        /// <summary>
        /// Pushes slot numbers from SimultaneousTargets down to 0, so slot 0 is handed out first;
        /// for 3 targets the pops give 0, 1, 2, 3. It also stamps the round start and last spawn
        /// time, which delays the first spawn by 500.
        /// </summary>
        public void StartRound()
        {
            slots.Clear();
            removedTargets.Clear();
            for (int i = currentRoundDescription.SimultaneousTargets; i >= 0; i--)
                slots.Push(i);
            roundStartTime = stage.Timer.TotalTime;
            lastTargetSpawn = stage.Timer.TotalTime;
        }

        /// <summary>
        /// Reused buffer for the configurations open at the current progress, cleared before each
        /// fill.
        /// </summary>
        List<TargetConfiguration> configs = new List<TargetConfiguration>(3);

        public void Update()
        {
            // Nothing runs until a round has been prepared.
            if (currentRoundDescription != null)
            {
                var timeSinceRoundStart = stage.Timer.TimeSince(roundStartTime);
                // Spawns at most one target per call, and only while fewer targets are live than
                // the round allows.
                if (stage.Targets.EffectiveCount < currentRoundDescription.SimultaneousTargets)
                {
                    long lastRemove = 0;
                    // With no recorded removal, the reference time falls back to 0.
                    if (removedTargets.Count > 0)
                        lastRemove = removedTargets.Peek();

                    if (stage.Timer.TimeSince(lastRemove) >= 1000 && stage.Timer.TimeSince(lastTargetSpawn) >= 500)
                    {
                        // Each spawn consumes one removal record, so each removal delays exactly
                        // one later spawn.
                        if (removedTargets.Count > 0)
                            removedTargets.Dequeue();

                        // Fraction of the round elapsed, used to select the open phases. One of
                        // them is chosen uniformly at random, so at progress 0.7 each of the three
                        // configurations has a one-in-three chance.
                        var progress = timeSinceRoundStart / (float)GameGlobals.RoundDuration;
                        
                        configs.Clear();
                        currentRoundDescription.GetPhases(configs, progress);
                        if (configs.Count > 0)
                        {
                            var config = configs[GameMath.Random.Next(configs.Count)];
                            SpawnTarget(config);
                        }
                        
                    }
                }
                if (stage.Timer.TimeSince(roundStartTime) >= GameGlobals.RoundDuration)
                    EndRound();
            }
        }

        /// <summary>
        /// Places a new target at a random height and horizontal position kept one radius inside
        /// the allowed area, at its configuration's distance band. Its velocity depends on the
        /// motion type and the round lifespan.
        /// </summary>
        private void SpawnTarget(TargetConfiguration tc)
        {
            var targetRadius = GameGlobals.TargetRadius(tc.TargetSize);

            var posVector = Vector3.Zero;
            var velocityVector = Vector3.Zero;

            posVector.Y = GameMath.Random.NextFloat(GameGlobals.MinTargetYPos + targetRadius, GameGlobals.MaxTargetYPos - targetRadius);

            float distance = 0;
            switch (tc.TargetDistance)
            {
                case TargetDistance.Near:
                    distance = GameGlobals.TargetDistance_Near;
                    break;
                case TargetDistance.Medium:
                    distance = GameGlobals.TargetDistance_Medium;
                    break;
                case TargetDistance.Far:
                    distance = GameGlobals.TargetDistance_Far;
                    break;
            }

            // If the stack is empty, the target takes slot 0.
            int slot = 0;
            if (slots.Count > 0)
                slot = slots.Pop();

            // Higher slots sit nearer the shooter, so simultaneous targets are spread in depth.
            distance -= GameGlobals.TargetSlotDistance * slot;
            posVector.Z = distance;

            var posX = GameMath.Random.NextFloat(GameGlobals.MinTargetXPos + targetRadius, GameGlobals.MaxTargetXPos - targetRadius);

            switch (tc.TargetType)
            {
                case TargetTypes.Approaching:
                    // Covers ApproachDistance over the target's lifespan; the 0.001 factor
                    // converts the millisecond lifespan to seconds.
                    velocityVector.Z = GameGlobals.ApproachDistance / (currentRoundDescription.TargetLifespan * .001f);
                    break;

                case TargetTypes.Distancing:
                    velocityVector.Z = -GameGlobals.ApproachDistance / (currentRoundDescription.TargetLifespan * .001f);
                    break;

                case TargetTypes.SideMovement:
                    var side = GameMath.Random.NextBool();
                    // Moves toward the side opposite where it spawned, at a random 25 to 100
                    // percent of the speed that covers MaxTargetXPos in one lifespan.
                    velocityVector.X = ((posX > 0) ? -1 : 1) *
                        (GameMath.Random.NextFloat(.25f, 1) * GameGlobals.MaxTargetXPos / (currentRoundDescription.TargetLifespan * .001f));

                    break;
            }

            posVector.X = posX;

            stage.SpawnTarget(posVector, velocityVector, tc.TargetSize, currentRoundDescription.TargetLifespan, slot);
            lastTargetSpawn = stage.Timer.TotalTime;
        }

        /// <summary>
        /// Scores a hit. pc is the fraction of lifespan remaining: a target with lifespan 4000 hit
        /// 1000 after spawning gives 0.75, which picks a point between the minimum and maximum
        /// target score. The result is rounded to a multiple of 50.
        /// </summary>
        private void OnTargetBroken(Stage stage, Target target, Vector3 hitPoint, bool isBullsEye)
        {
            targetsHit++;
            shotsFired++;

            var pc = 1 - (float)(stage.Timer.TotalTime - target.SpawnTime) / target.Lifespan;      // pc = percentage of time left for target to hit

            float timeScore = GameMath.Interpolate(GameGlobals.Score_MinTargetScore, GameGlobals.Score_MaxTargetScore, pc);

            var hitScore = (int)Math.Round(Math.Round(timeScore / 50f) * 50);
            int comboMultiplier = 1;

            // A bullseye raises the combo, and any other hit lowers it by one, never below 0. The
            // multiplier is 1 plus the combo, so a combo of 2 triples the hit.
            if (isBullsEye)
            {
                bullseyeHits++;
                currentCombo++;
                if (currentCombo > maxCombo)
                    maxCombo = currentCombo;
            }
            else
            {
                currentCombo = Math.Max(0, currentCombo - 1);
            }

            comboMultiplier = 1 + currentCombo;
            // The stage receives the base score and the multiplier separately, before the
            // multiplication below.
            stage.TargetScore(target, hitScore, comboMultiplier);

            hitScore *= comboMultiplier;

            var lastRoundScore = roundScore;
            roundScore += hitScore;

            // Fires only on an upward crossing. If a miss penalty drops the score below the goal
            // and it is crossed again, the event repeats with false.
            if (lastRoundScore < currentRoundDescription.TargetScore && roundScore >= currentRoundDescription.TargetScore)
            {
                if (OnScoreGoalAchieved != null)
                    OnScoreGoalAchieved(firstTimeGoalAchieved);
                firstTimeGoalAchieved = false;
            }

            // The slot and removal time are handed back so Update can spawn a replacement.
            slots.Push(target.Slot);
            removedTargets.Enqueue(stage.Timer.TotalTime);
        }

        /// <summary>
        /// A shot that hit nothing counts toward shots fired and lowers the combo, floored at 0.
        /// </summary>
        private void OnShotMissed(Stage stage)
        {
            currentCombo = Math.Max(0, currentCombo - 1);
            shotsFired++;
            shotsMissed++;
        }

        /// <summary>
        /// Set by PrepareRound and cleared after the first goal crossing.
        /// </summary>
        bool firstTimeGoalAchieved = true;

        /// <summary>
        /// An expired target costs the miss penalty, with the round score floored at 0, and is
        /// reported to the stage as a negative score with multiplier 1. It also lowers the combo
        /// and frees its slot just as a hit does.
        /// </summary>
        private void stage_OnTargetTimeExceeded(Stage stage, Target target)
        {
            targetsMissed++;
            var penalty = GameGlobals.Score_TargetMissedPenalty;
            roundScore = Math.Max(0, roundScore - penalty);
            stage.TargetScore(target, -penalty, 1);
            removedTargets.Enqueue(stage.Timer.TotalTime);
            currentCombo = Math.Max(0, currentCombo - 1);
            slots.Push(target.Slot);
        }
    }
}
