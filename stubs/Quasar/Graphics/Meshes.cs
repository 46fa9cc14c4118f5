// Stand-in for the Quasar engine's meshes: no geometry or art ships, so a mesh keeps only the
// values the game gives it; a mesh loaded by name (XMesh, MeshManager) keeps that name.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Shaders;

namespace Quasar.Meshes
{
    /// <summary>Base of every mesh: shader, texture, colours, 2D offset and a first material.</summary>
    public class Mesh
    {
        internal Mesh()
        {
        }

        /// <summary>The asset name of a mesh loaded by name; null for built meshes.</summary>
        internal string Name { get; set; }

        public Shader Shader { get; set; }

        public Texture2D Texture { get; set; }

        public Vector3 Diffuse { get; set; } = Vector3.One;

        public Vector3 Ambient { get; set; }

        public Vector2 Offset { get; set; }

        public float Alpha { get; set; } = 1f;

        public Material FirstMaterial { get; private set; } = new Material();

        internal virtual string ScreenText => null;

        /// <summary>A copy with the same name and values, and its own material.</summary>
        public Mesh Clone()
        {
            Mesh copy = (Mesh)MemberwiseClone();
            copy.FirstMaterial = FirstMaterial.Clone();
            return copy;
        }
    }

    /// <summary>A list of rectangles rebuilt by the game each frame.</summary>
    public class RectangleListMesh : Mesh
    {
        private readonly List<RectangleData> rectangles;

        public struct RectangleData
        {
            public Vector3 Position;
            public Vector2 Size;
            public Vector4 Diffuse;
            public float Rotation;
        }

        public RectangleListMesh(int capacity, Texture2D texture)
        {
            rectangles = new List<RectangleData>(capacity > 0 ? capacity : 0);
            Texture = texture;
        }

        public bool UseXZCoords { get; set; }

        public void AddRectangle(ref RectangleData rect)
        {
            rectangles.Add(rect);
        }

        public void ClearRectangles()
        {
            rectangles.Clear();
        }

        public void UpdateData()
        {
        }
    }

    /// <summary>A rectangle drawn with fixed borders around a stretched centre.</summary>
    public class BorderedRectangle : Mesh
    {
        public BorderedRectangle(Texture2D texture, Vector2 size, float left, float right, float top, float bottom)
        {
            Texture = texture;
        }
    }

    /// <summary>A 2D rectangle of a given size placed by its centre at Offset.</summary>
    public class Sized2DRectangleMesh : Mesh
    {
        public Sized2DRectangleMesh(Vector2 size, Vector3 color)
        {
            Size = size;
            Diffuse = color;
        }

        public Sized2DRectangleMesh(Vector2 size, Texture2D texture)
        {
            Size = size;
            Texture = texture;
        }

        public Sized2DRectangleMesh(Vector2 size, Vector2 offset, Texture2D texture)
        {
            Size = size;
            Offset = offset;
            Texture = texture;
        }

        public Sized2DRectangleMesh(Layout2D.LayoutData area, Texture2D texture)
        {
            Size = area.size;
            Offset = area.position;
            Texture = texture;
        }

        public Vector2 Size { get; set; }

        public Vector2 UVMinValue { get; set; }

        public bool FlipY { get; set; }
    }

    /// <summary>A model loaded by asset name; none ship, so it is a named placeholder.</summary>
    public class XMesh : Mesh
    {
        public XMesh(string assetName)
        {
            Name = assetName;
        }
    }

    /// <summary>Meshes by name: each lookup gives a new placeholder of that name.</summary>
    public class MeshManager
    {
        private MeshManager()
        {
        }

        public static MeshManager Meshes { get; } = new MeshManager();

        public Mesh this[string name]
        {
            get { return new Mesh { Name = name }; }
        }
    }
}

namespace Quasar.GameUtils.Meshes
{
    /// <summary>The framed panel of the HUD, placed by its centre at Offset.</summary>
    public class HUDRectangle : Mesh
    {
        public HUDRectangle(Vector2 size)
        {
        }

        public HUDRectangle(Layout2D.LayoutData area)
        {
            Offset = area.position;
        }
    }

    /// <summary>The inner detail panel of the HUD, placed by its centre at Offset.</summary>
    public class HUDDetailRectangle : Mesh
    {
        public HUDDetailRectangle(Vector2 size)
        {
        }

        public HUDDetailRectangle(Layout2D.LayoutData area)
        {
            Offset = area.position;
        }
    }
}
