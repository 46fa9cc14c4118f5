// Stand-in for the Quasar engine's renderer: nothing is drawn; `screen` prints what would be
// shown — each section's visible texts in tree order and the named meshes with their positions.
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.GUI.Elements;
using Quasar.Meshes;

namespace Quasar.GameUtils.XBLIG.Game
{
    internal static class Screen
    {
        internal static void Print(BaseGame game)
        {
            List<string> lines = new List<string>();
            if (game.CurrentGameSection != null)
                Section(lines, game.CurrentGameSection.GetType().Name, game.CurrentGameSection.SceneList);
            foreach (ExtraSection extra in game.ExtraSections)
                Section(lines, extra.GetType().Name, extra.SceneList);
            Console.WriteLine(string.Join(Environment.NewLine, lines));
        }

        static void Section(List<string> lines, string name, SceneList scenes)
        {
            lines.Add("== " + name);
            foreach (Scene scene in scenes.Scenes)
                if (scene.Enabled)
                    foreach (Element item in scene.Items)
                        Walk(lines, item);
        }

        static void Walk(List<string> lines, Element element)
        {
            if (!element.Shown)
                return;
            int first = lines.Count;
            AddText(lines, element.ScreenText);
            RenderItem item = element as RenderItem;
            if (item != null)
            {
                foreach (Mesh mesh in item.Meshes)
                {
                    AddText(lines, mesh.ScreenText);
                    if (mesh is Sized2DRectangleMesh && mesh.Texture != null && !string.IsNullOrEmpty(mesh.Texture.Name))
                        lines.Add("image " + mesh.Texture.Name);
                    if (mesh.Name != null)
                    {
                        Vector3 p = element.World.Translation;
                        lines.Add(string.Format(CultureInfo.InvariantCulture, "mesh {0} at ({1:0.00}, {2:0.00}, {3:0.00})", mesh.Name, p.X, p.Y, p.Z));
                    }
                }
            }
            foreach (Element child in element.Children)
                Walk(lines, child);
            GroupControlElement control = element as GroupControlElement;
            if (control != null && control.Control.Focused && lines.Count > first)
                lines[first] = "> " + lines[first];
        }

        static void AddText(List<string> lines, string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            foreach (string line in text.Split('\n'))
                if (line.Trim().Length > 0)
                    lines.Add(line.TrimEnd());
        }
    }
}
