/*
 * Renders a preview of one cosmetic skin: a weapon, a target, a crosshair or a special-effect
 * image. The constructor sets up a light, a camera looking at the origin and a two-level item. The
 * outer item carries scale and rotation, while the inner pivot holds the meshes and an offset.
 * Update with a category and skin discards the pivot's previous content, builds the new content,
 * chooses whether it spins, then runs the per-frame Update, which sets the outer rotation before
 * the base scene update.
 */
using System;
using Microsoft.Xna.Framework;
using FiringRange.Logic.Mode.Arcade;
using Quasar.Elements.Cameras;
using Quasar.Meshes;
using Quasar.Textures;
using Quasar.Shaders;
using Quasar.Global;
using Microsoft.Xna.Framework.Graphics;

namespace FiringRange.Scenes
{
    class WeaponSkinScene : Quasar.Scene
    {
        Quasar.Elements.Light light;
        LookAtCamera camera;

        Quasar.RenderItem weaponItem;
        Quasar.RenderItem weaponPivot;

        public WeaponSkinScene(Vector2 size)
        {
            // White light with half-strength ambient, placed to the side and above;
            // UpdateRotationFromTranslation orients it from that position.
            light = new Quasar.Elements.Light(Vector3.One);
            light.Ambient = new Vector3(0.5f, 0.5f, 0.5f);
            light.Transform.Translation = new Vector3(-15.5f, 6.25f, -5f);
            light.UpdateRotationFromTranslation();
            addLight(light);

            // The camera sits 0.575 from the origin along the Z axis and looks at the origin,
            // where the previewed item is.
            camera = new LookAtCamera(new Vector3(0, 0, -0.575f), new Vector3(0, 0, 0));
            
            // The aspect ratio comes from the given size, and the field of view is 30 degrees.
            float ratio = size.X / size.Y;
            camera.SetViewportSize(ratio, MathHelper.ToRadians(30));
            Camera = camera;

            Add(camera);

            // Children of the pivot are shifted by the pivot's translation, while the outer item's
            // rotation turns them around the outer origin.
            weaponItem = new Quasar.RenderItem();
            weaponPivot = new Quasar.RenderItem();
            weaponItem.addChild(weaponPivot);

            Add(weaponItem);
        
        }

        /// <summary>
        /// True for 3D skins, which spin; false for flat ones, which are held at a fixed angle.
        /// </summary>
        bool rotate = true;

        public void Update(SkinManager.SkinCategory skinCategory, SkinManager.Skin skin)
        {
            // Both meshes and children are cleared because the 3D cases add a mesh, while the
            // crosshair and effect cases add child items.
            weaponPivot.clearMeshes();
            weaponPivot.clearChildren();
            switch (skinCategory)
            {
                case SkinManager.SkinCategory.Target:
                case SkinManager.SkinCategory.SmallTarget:
                    {
                        weaponPivot.Transform.Translation = new Vector3(0, 0, -0);
                        // Small targets are shown at 0.07 instead of 0.1, so the size difference
                        // is visible in the preview.
                        weaponItem.Transform.Scale = skinCategory == SkinManager.SkinCategory.Target ? new Vector3(0.1f, 0.1f, 0.1f) : new Vector3(0.07f, 0.07f, 0.07f);

                        // The skin is expected to be an ObjectSkin; its texture is looked up under
                        // a path built from the category text and the skin's texture name.
                        var weapon = skin as SkinManager.ObjectSkin;
                        var mesh = "Target/TargetMesh";

                        weaponPivot.Transform.Scale = Vector3.One;
                        var xmesh = new XMesh(mesh)
                        {
                            Texture = TextureManager.Textures["Skins/" + SkinManager.GetSkinCategoryText(skinCategory) + "/" + weapon.Texture],
                            Shader = ShaderManager.Shaders[weapon.Shader]
                        };
                        xmesh.FirstMaterial.Shininess = 40;
                        xmesh.FirstMaterial.Diffuse = Vector3.One;
                        xmesh.FirstMaterial.Ambient = Vector3.One;
                        xmesh.FirstMaterial.Specular = Vector3.One;
                        weaponPivot.addMesh(xmesh);
                        rotate = true;
                    }
                    break;
                case SkinManager.SkinCategory.AssaultRifle:
                case SkinManager.SkinCategory.SMG:
                case SkinManager.SkinCategory.Pistol:
                default:
                    {
                        // Each weapon gets its own scale and pivot offset, placing the differently
                        // sized models in the same view.
                        var weapon = skin as SkinManager.ObjectSkin;

                        var mesh = "";
                        switch(skinCategory)
                        {
                            case SkinManager.SkinCategory.AssaultRifle:
                                weaponItem.Transform.Scale = new Vector3(0.5f, .5f, .5f);
                                weaponPivot.Transform.Translation = new Vector3(0 , 0.072f, -0.32f);
                                mesh = "Guns/GalilMesh";
                                break;

                            case SkinManager.SkinCategory.SMG:
                                weaponItem.Transform.Scale = new Vector3(.8f, .8f, .8f);
                                weaponPivot.Transform.Translation = new Vector3(0, 0.084f, -.125f);
                                mesh = "Guns/UziMesh";
                                break;

                            case SkinManager.SkinCategory.Pistol:
                            default:
                                weaponItem.Transform.Scale = new Vector3(1, 1, 1);
                                weaponPivot.Transform.Translation = new Vector3(0, 0.052f, -.107f);
                                mesh = "Guns/M1911Mesh";
                                break;
                        }

                        weaponPivot.Transform.Scale = Vector3.One;
                        var xmesh = new XMesh(mesh)
                        {
                            Texture = TextureManager.Textures["Skins/" + SkinManager.GetSkinCategoryText(skinCategory) + "/" + weapon.Texture],
                            Shader = ShaderManager.Shaders[weapon.Shader]
                        };
                        xmesh.FirstMaterial.Shininess = 40;
                        xmesh.FirstMaterial.Diffuse = Vector3.One;
                        xmesh.FirstMaterial.Ambient = Vector3.One;
                        xmesh.FirstMaterial.Specular = Vector3.One;
                        weaponPivot.addMesh(xmesh);

                        // Extra texture names are optional, and an empty name leaves that texture
                        // unit unset. In this branch, unit 3 always receives the cubemap.
                        if (skinCategory != SkinManager.SkinCategory.Target && skinCategory != SkinManager.SkinCategory.SmallTarget)
                        {
                            if (weapon.Texture2.Length > 0)
                                xmesh.FirstMaterial.SetTexture(1, TextureManager.Textures["Skins/" + SkinManager.GetSkinCategoryText(skinCategory) + "/" + weapon.Texture2]);
                            if (weapon.Texture3.Length > 0)
                                xmesh.FirstMaterial.SetTexture(2, TextureManager.Textures["Skins/" + SkinManager.GetSkinCategoryText(skinCategory) + "/" + weapon.Texture3]);

                            xmesh.FirstMaterial.SetTexture(3, CubeTextureManager.Textures["Cubemap"]);
                        }

                        rotate = true;
                    }
                    break;

                case SkinManager.SkinCategory.Crosshair:
                    {
                        // Builds a crosshair from four copies of one bordered rectangle, placed 16
                        // units right, below, left and above the centre. The copies are rotated by
                        // a half turn, a quarter turn, none and three quarters respectively, and
                        // the colour comes from the skin.
                        var crosshair = skin as SkinManager.CrosshairSkin;
                        for (var i = 0; i < 4; i++)
                        {
                            var _mesh = new BorderedRectangle(TextureManager.Textures["Crosshair"], new Vector2(8, 4), 1f, 1f, 1f, 1f);
                            _mesh.Shader = ShaderManager.Shaders["PointGUI"];
                            _mesh.Diffuse = crosshair.Color;
                            var child = new Quasar.RenderItem(_mesh);
                            switch (i)
                            {
                                case 0:
                                    child.Transform.Translation = new Vector3(16, 0, 0);
                                    child.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.Pi);
                                    break;
                                case 1:
                                    child.Transform.Translation = new Vector3(0, -16, 0);
                                    child.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.PiOver2);
                                    break;
                                case 2:
                                    child.Transform.Translation = new Vector3(-16, 0, 0);
                                    break;
                                case 3:
                                    child.Transform.Translation = new Vector3(0, 16, 0);
                                    child.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, (float)Math.PI * 1.5f);
                                    break;
                            }
                            // The 0.002 scale shrinks the 16-unit offsets to 0.032 in scene space;
                            // it is set to the same value on each pass.
                            weaponItem.Transform.Scale = new Vector3(0.002f);
                            weaponItem.Transform.Translation = Vector3.Zero;
                            weaponPivot.addChild(child);
                        }
                        rotate = false;
                    }
                    break;

                case SkinManager.SkinCategory.SpecialEffect:
                    {
                        var skinEffect = skin as SkinManager.SpecialEffectSkin;
                        // A 180 by 90 rectangle at 0.002 scale is 0.36 by 0.18 in the scene.
                        var mesh = new Sized2DRectangleMesh(new Vector2(180, 90), TextureManager.Textures["SpecialFX/" + skinEffect.Name]);
                        var child = new Quasar.RenderItem(mesh);
                        
                        weaponItem.Transform.Scale = new Vector3(0.002f);
                        weaponItem.Transform.Translation = Vector3.Zero;
                        weaponPivot.addChild(child);

                        rotate = false;
                    }
                    break;
            }
            // Runs the per-frame update at once, so the rotation matching the new rotate flag is
            // applied before the next draw.
            Update();
        }

        public override void Update()
        {
            // The spin angle is the default timer's total seconds, one radian per second; content
            // that does not spin is held at a half turn about Y.
            if (rotate)
                weaponItem.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, Timer.DefaultTimer.TotalTimeSeconds);
            else
                weaponItem.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, -MathHelper.Pi);
            base.Update();
        }

        public override void Dispose()
        {
            // Only forwards to the base scene.
            base.Dispose();
        }
    }
}
