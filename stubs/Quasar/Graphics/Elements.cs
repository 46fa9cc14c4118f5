// Stand-in for the Quasar engine's cameras, lights and particle systems: cameras project and
// unproject points for real; lights keep their values; particles are blank placeholders.
using System;
using Microsoft.Xna.Framework;

namespace Quasar.Elements
{
    /// <summary>A view and a projection; the view is cameraTransform.Matrix.</summary>
    public class Camera : Element
    {
        protected Matrix projection = Matrix.Identity;
        protected CameraTransform cameraTransform = new CameraTransform();

        public Camera()
        {
        }

        /// <summary>Holds the camera's view matrix.</summary>
        protected sealed class CameraTransform
        {
            public Matrix Matrix { get; set; } = Matrix.Identity;
        }

        /// <summary>
        /// World point to normalized device coordinates: X and Y run -1..1 across the view, Z is
        /// the depth and W is 1. A point behind the camera keeps the side it lies on and is pushed
        /// at least to the edge of the view, so it never counts as on screen.
        /// </summary>
        public Vector4 ProjectPoint(Vector3 worldPoint)
        {
            Vector4 clip = Vector4.Transform(new Vector4(worldPoint, 1f), cameraTransform.Matrix * projection);
            float w = Math.Max(Math.Abs(clip.W), 1e-6f);
            Vector4 result = new Vector4(clip.X / w, clip.Y / w, clip.Z / w, 1f);
            if (clip.W <= 0f)
            {
                float edge = Math.Max(Math.Abs(result.X), Math.Abs(result.Y));
                if (edge > 0f && edge < 1f)
                {
                    result.X /= edge;
                    result.Y /= edge;
                }
            }
            return result;
        }

        /// <summary>Normalized device coordinates back to a world point.</summary>
        public virtual Vector4 UnprojectPoint(Vector4 screenPoint)
        {
            Vector4 point = Vector4.Transform(screenPoint, Matrix.Invert(cameraTransform.Matrix * projection));
            if (Math.Abs(point.W) > 1e-6f)
            {
                point /= point.W;
            }
            return point;
        }
    }

    /// <summary>A light; it draws nothing and keeps its values.</summary>
    public class Light : Element
    {
        public Light()
            : this(Vector3.One)
        {
        }

        public Light(Vector3 color)
        {
            Diffuse = color;
            Specular = color;
        }

        public Vector3 Ambient { get; set; }

        public Vector3 Diffuse { get; set; }

        public Vector3 Specular { get; set; }

        public Vector3 Attenuation { get; set; } = new Vector3(1f, 0f, 0f);

        /// <summary>Turns the light to face the origin from where it stands.</summary>
        public void UpdateRotationFromTranslation()
        {
            Vector3 direction = -Transform.Translation;
            if (direction.LengthSquared() <= 0f)
            {
                return;
            }
            direction.Normalize();
            Vector3 up = Math.Abs(Vector3.Dot(direction, Vector3.Up)) > 0.999f ? Vector3.Forward : Vector3.Up;
            Transform.Rotation = Quaternion.CreateFromRotationMatrix(Matrix.CreateWorld(Vector3.Zero, direction, up));
        }
    }
}

namespace Quasar.Elements.Cameras
{
    /// <summary>
    /// The camera of a 2D scene. 2D coordinates are centred on the screen in pseudo back buffer
    /// units, Y up: UnprojectPoint scales normalized device coordinates by half that size.
    /// </summary>
    public class Camera2D : Camera
    {
        internal static float pseudoWidth = 1280f;
        internal static float pseudoHeight = 720f;

        internal Camera2D()
        {
            projection = Matrix.CreateOrthographic(pseudoWidth, pseudoHeight, -1000f, 1000f);
        }

        public static float PseudoBackBufferWidth => pseudoWidth;

        public static float PseudoBackBufferHeight => pseudoHeight;

        public static Vector2 PseudoBackBufferSize => new Vector2(pseudoWidth, pseudoHeight);

        internal static void SetSize(int w, int h)
        {
            pseudoWidth = w;
            pseudoHeight = h;
        }

        public override Vector4 UnprojectPoint(Vector4 screenPoint)
        {
            return new Vector4(screenPoint.X * pseudoWidth * 0.5f, screenPoint.Y * pseudoHeight * 0.5f, screenPoint.Z, screenPoint.W);
        }
    }

    /// <summary>A camera at a position looking at a target.</summary>
    public class LookAtCamera : Camera
    {
        public LookAtCamera(Vector3 position, Vector3 target)
        {
            cameraTransform.Matrix = Matrix.CreateLookAt(position, target, Vector3.Up);
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 16f / 9f, 0.01f, 1000f);
        }

        public void SetViewportSize(float aspectRatio, float fieldOfView)
        {
            projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, 0.01f, 1000f);
        }
    }
}

namespace Quasar.Particles
{
    /// <summary>A placeholder particle system: no particles ship, so a burst shows nothing.</summary>
    public class ParticleSystem : Element
    {
        private ParticleSystem(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public static ParticleSystem Load(string name)
        {
            return new ParticleSystem(name);
        }

        public void Burst()
        {
        }

        public void Burst(Vector3 position)
        {
        }
    }
}
