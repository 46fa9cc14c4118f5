/*
 * Adds a released flag so pooled entities can be handed out and returned; a fresh instance starts
 * released, and Init claims it.
 */
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic;

namespace FiringRange.Logic.Stage
{
    class ReusableEntity : Entity, IReusableEntity
    {
        bool released;

        public bool Released
        {
            get { return released; }
        }

        public ReusableEntity(Stage stage, Vector2 size)
            : base(stage, size)
        {
            this.released = true;
        }

        protected void Init(Vector3 position)
        {
            SetPosition(position);

            this.released = false;

            // A reused instance gets a new id each time it is claimed, so it is not mistaken for
            // its earlier use.
            RenewID();
        }

        virtual public void Release()
        {
            released = true;
        }

        public override void Dispose()
        {
            // Release is virtual, so subclasses get their release step on dispose unless already
            // released.
            if (!Released)
                Release();
            base.Dispose();
        }
    }
}
