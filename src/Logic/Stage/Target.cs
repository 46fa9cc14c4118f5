/*
 * A timed target that is spawned from a parameter block, counts down its lifespan, and reports
 * hits and timeouts back to its stage. Init resets all per-spawn state before claiming the pooled
 * instance. Break decides between a bullseye and a normal hit. Intersects tests an aiming ray
 * against the disc in the plane of the target.
 */
using Microsoft.Xna.Framework;
using Quasar.Elements.Drawables;
using Quasar.Interpolations;
using Quasar.Elements;
using Quasar.Texture;
using Quasar.Elements.Cameras;

namespace FiringRange.Logic.Stage
{
    class Target : ReusableEntity
    {
        public enum TargetSize
        {
            Standard,
            Small
        }
        
        bool broken;
        long spawnTime;
        TargetSize size;
        int lifespan;
        int slot;

        public Target(Stage stage)
            : base(stage, Vector2.Zero)
        {

        }

        public bool IsBroken
        {
            get { return broken; }
        }

        public float Radius
        {
            get { return GameGlobals.TargetRadius(Size); }
        }

        public long SpawnTime
        {
            get { return spawnTime; }
        }

        public TargetSize Size
        {
            get { return size; }
        }

        public int Lifespan
        {
            get { return lifespan; }            
        }
            
        public int Slot
        {
            get { return slot; }
        }

        public struct TargetSpawnParameters
        {
            public Vector3 Position;
            public Vector3 Speed;
            public TargetSize Size;
            public int Lifespan;
            public int Slot;
        }

        public void Init(ref TargetSpawnParameters spawnParameters)
        {
            this.speed = spawnParameters.Speed;            
            // Spawn time is taken from the stage timer so Update can compare the elapsed time
            // against the lifespan in the same units.
            spawnTime = Stage.Timer.TotalTime;
            lifespan = spawnParameters.Lifespan;
            slot = spawnParameters.Slot;
            size = spawnParameters.Size;
            broken = false;

            // Calls the base Init last, which sets the position, clears the released flag and
            // assigns a fresh id.
            Init(spawnParameters.Position);
        }

        public override void Update()
        {
            // The timeout is reported only while the target is unbroken; a broken target is never
            // reported as timed out.
            if (!IsBroken && (Stage.Timer.TimeSince(spawnTime) >= lifespan))
                this.Stage.TargetTimeExceeded(this);

            base.Update();
        }

        public bool Break(Vector3 hitPoint)
        {
            // Only the first hit counts: it returns true and notifies the stage once, and later
            // calls return false.
            if (!IsBroken)
            {
                broken = true;

                // The bullseye test uses the full 3D distance, and a hit exactly on the bullseye
                // radius counts as a bullseye.
                if ((hitPoint-Position).Length()<=GameGlobals.BullseyeRadius(Size))
                    this.Stage.TargetBroken(this, hitPoint, true);
                else
                    this.Stage.TargetBroken(this, hitPoint, false);
                return true;
            }
            return false;
        }

        public bool Intersects(Ray ray, out Vector3 point)
        {
            // With the XNA plane equation Normal·p + D = 0, normal -Z and D = position.Z, this is
            // the plane z = position.Z through the target centre.
            Plane plane = new Plane(-Vector3.UnitZ, this.position.Z);
            // Null when the ray is parallel to the plane or the plane lies behind the ray origin.
            float? dist = ray.Intersects(plane);

            if (dist.HasValue)
            {
                Vector3 in_point = ray.Position + ray.Direction * dist.Value;

                // Example: target at (0,0,-10) with radius 1 and a ray from the origin along -Z
                // gives dist 10 and point (0,0,-10), which is 0 from the centre, so it is a hit.
                // The comparison is strict, so a point exactly on the rim misses.
                if (Vector3.Distance(in_point, this.position) < Radius)
                {
                    point = in_point;
                    return true;
                }
            }

            point = Vector3.Zero;
            return false;
        }
    }
}
