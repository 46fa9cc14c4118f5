/*
 * Holds the state shared by every object on the stage: an identity, the owning stage, a position
 * and a speed. Identities come from one static counter, so ids rise in creation order across all
 * entities until ResetIDs restarts them. Each Update moves the entity by speed times the seconds
 * the stage timer reports for the last interval.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic;
using Quasar.Elements.Drawables;
using Quasar.Global;

namespace FiringRange.Logic.Stage
{
    class Entity : IDisposable
    {
        static int idCount = 0;

        int id;
        Stage stage;

        protected Vector3 speed;
        protected Vector3 position;

        public Entity(Stage stage, Vector2 size)
        {
            this.stage = stage;
            RenewID();
        }

        public static void ResetIDs()
        {
            idCount = 0;
        }

        protected void RenewID()
        {
            // Post-increment: the first entity after a reset gets id 0 and the counter moves to 1.
            id = idCount++;            
        }

        public int Id
        {
            get { return id; }
        }

        public Stage Stage
        {
            get { return stage; }
        }

        public Vector3 Speed
        {
            get { return speed; }
        }

        public bool Moving
        {
            get { return !speed.ZeroLength(); }
        }

        public Vector3 Position
        {
            get { return position; }
        }

        public void SetPosition(Vector3 position)
        {
            this.position = position;
        }

        public Vector3 WorldPosition
        {
            get { return FiringRange.Logic.Stage.Stage.WorldPosition(Position); }
        }

        public virtual void Dispose()
        {
        }

        public virtual void Update()
        {
            // Speed is per second, so a speed of (2,0,0) over a 0.5 s interval moves the entity 1
            // unit along X.
            this.position += this.stage.Timer.LastIntervalSeconds * this.speed;
        }
    }
}
