// Stand-in for the Quasar engine's scene graph: elements with transforms and children, render
// items holding meshes, scenes holding items, and materials. Nothing is drawn; values are kept.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Elements;
using Quasar.Meshes;

namespace Quasar
{
    /// <summary>Translation, rotation and scale of an element, relative to its parent.</summary>
    public class Transform
    {
        internal Transform()
        {
        }

        public Vector3 Translation { get; set; }

        public Quaternion Rotation { get; set; } = Quaternion.Identity;

        public Vector3 Scale { get; set; } = Vector3.One;
    }

    /// <summary>A node of the scene graph; children move inside their parent's transform.</summary>
    public class Element
    {
        public Element()
        {
        }

        public Transform Transform { get; } = new Transform();

        public Element Parent { get; private set; }

        internal List<Element> Children { get; } = new List<Element>();

        public void addChild(Element child)
        {
            if (child == null || child == this)
            {
                return;
            }
            if (child.Parent != null)
            {
                child.Parent.removeChild(child);
            }
            child.Parent = this;
            Children.Add(child);
        }

        public void removeChild(Element child)
        {
            if (child != null && Children.Remove(child))
            {
                child.Parent = null;
            }
        }

        protected virtual void DoUpdate()
        {
        }

        /// <summary>This element's DoUpdate, then each child's update, visible or not.</summary>
        internal void UpdateElement()
        {
            DoUpdate();
            foreach (Element child in new List<Element>(Children))
            {
                child.UpdateElement();
            }
        }

        /// <summary>Scale, rotation and translation of this element, then those of its parents.</summary>
        internal Matrix World
        {
            get
            {
                Matrix local = Matrix.CreateScale(Transform.Scale)
                    * Matrix.CreateFromQuaternion(Transform.Rotation)
                    * Matrix.CreateTranslation(Transform.Translation);
                return Parent == null ? local : local * Parent.World;
            }
        }

        internal virtual bool Shown => true;

        internal virtual string ScreenText => null;
    }

    /// <summary>An element that draws its meshes, in the order they were added.</summary>
    public class RenderItem : Element
    {
        private readonly List<Light> lights = new List<Light>();

        public RenderItem()
        {
        }

        public RenderItem(Mesh mesh)
        {
            addMesh(mesh);
        }

        internal List<Mesh> Meshes { get; } = new List<Mesh>();

        /// <summary>The mesh most recently added.</summary>
        public Mesh Mesh => Meshes.Count > 0 ? Meshes[Meshes.Count - 1] : null;

        public Vector3 Diffuse { get; set; } = Vector3.One;

        public float Alpha { get; set; } = 1f;

        public bool Visible { get; set; } = true;

        internal override bool Shown => Visible;

        public void addMesh(Mesh mesh)
        {
            if (mesh != null)
            {
                Meshes.Add(mesh);
            }
        }

        public void clearMeshes()
        {
            Meshes.Clear();
        }

        public void clearChildren()
        {
            foreach (Element child in new List<Element>(Children))
            {
                removeChild(child);
            }
        }

        protected void addLight(Light light)
        {
            if (light != null && !lights.Contains(light))
            {
                lights.Add(light);
            }
        }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>A set of items updated together and seen through one camera.</summary>
    public class Scene
    {
        private readonly List<Light> lights = new List<Light>();

        public Scene()
        {
        }

        /// <summary>The scene whose items are updating.</summary>
        public static Scene CurrentInstance { get; private set; }

        public Camera Camera { get; set; }

        public bool Enabled { get; set; } = true;

        internal List<Element> Items { get; } = new List<Element>();

        public void Add(Element item)
        {
            if (item != null)
            {
                Items.Add(item);
            }
        }

        protected void Remove(Element item)
        {
            Items.Remove(item);
        }

        protected void addLight(Light light)
        {
            if (light != null && !lights.Contains(light))
            {
                lights.Add(light);
            }
        }

        public virtual void Update()
        {
            CurrentInstance = this;
            foreach (Element item in new List<Element>(Items))
            {
                item.UpdateElement();
            }
        }

        public virtual void Render()
        {
        }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>Surface values of a mesh.</summary>
    public class Material
    {
        private Dictionary<int, Microsoft.Xna.Framework.Graphics.Texture> slots =
            new Dictionary<int, Microsoft.Xna.Framework.Graphics.Texture>();
        private bool forcedAlpha;

        public enum Priority
        {
            Normal,
            VeryCritical
        }

        internal Material()
        {
        }

        public Vector3 Diffuse { get; set; } = Vector3.One;

        public Vector3 Ambient { get; set; }

        public Vector3 Specular { get; set; }

        public float Alpha { get; set; } = 1f;

        public float Shininess { get; set; }

        public Texture2D Texture { get; set; }

        public List<Texture2D> Textures { get; private set; } = new List<Texture2D>();

        public Priority RenderPriority { get; set; }

        public List<float> FloatParameters { get; private set; } = new List<float>();

        public List<Vector4> Vector4Parameters { get; private set; } = new List<Vector4>();

        /// <summary>Diffuse in X, Y, Z and Alpha in W.</summary>
        public Vector4 DiffuseWithAlpha
        {
            get { return new Vector4(Diffuse, Alpha); }
            set
            {
                Diffuse = new Vector3(value.X, value.Y, value.Z);
                Alpha = value.W;
            }
        }

        public void SetTexture(int slot, Microsoft.Xna.Framework.Graphics.Texture texture)
        {
            slots[slot] = texture;
        }

        public void SetForcedAlpha(bool forced)
        {
            forcedAlpha = forced;
        }

        /// <summary>A copy with its own texture and parameter lists.</summary>
        internal Material Clone()
        {
            Material copy = (Material)MemberwiseClone();
            copy.Textures = new List<Texture2D>(Textures);
            copy.FloatParameters = new List<float>(FloatParameters);
            copy.Vector4Parameters = new List<Vector4>(Vector4Parameters);
            copy.slots = new Dictionary<int, Microsoft.Xna.Framework.Graphics.Texture>(slots);
            return copy;
        }
    }
}
