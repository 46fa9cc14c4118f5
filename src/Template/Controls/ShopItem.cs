/*
 * Builds the shop screen: a paged grid of item slots over shop.Items, a category header flanked by
 * input glyphs, a details panel with a preview rendered off-screen, and a money readout. ShopItem
 * builds the layout once and subscribes to shop.OnChange. On each change it pushes the current
 * item, category, page-arrow visibility and slot textures into the children. Every frame it moves
 * the selection frame onto the slot at CurrentIndex - BaseIndex and eases its scale back after a
 * change. Slots read shop.Items, BaseIndex and CurrentCategory directly, so the shop must set
 * these before raising OnChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Quasar.Render;
using Quasar;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Textures;
using FiringRange.Logic.Mode.Arcade;
using FiringRange.Logic;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Template;
using FiringRange.Scenes;
using Quasar.GameUtils.Game;
using FiringRange.Logic.Mode;
using Microsoft.Xna.Framework.Graphics;

namespace FiringRange.Template.Controls
{
	internal class ShopItem : RenderItem
	{
		/// <summary>
		/// Extra height above the icon grid for the category header; itemsHeight adds it to the
		/// grid height, giving 2 * 184 + 45 = 413.
		/// </summary>
		private const float ITEM_CATEGORY_HEIGHT = 45;

		private Shop shop;

		private ItemDetails itemDetails;

		private GlobalState globalState;

		private Sized2DRectangleMesh selectionIcon;

		private RenderItem selectionIconItem;

		private static Vector2 ITEM_BG_SIZE = new Vector2(72);

		private static Vector2 ITEM_SPACING = new Vector2(16, 2);

		private static Vector2 ITEM_SIZE = new Vector2(54);

		private static Vector2 DETAILS_ICON_BG_SIZE = new Vector2(100);

		/// <summary>
		/// The selection frame is 10% larger than a slot (79.2 per side), so it surrounds the slot
		/// it sits on.
		/// </summary>
		private static Vector2 SELECTION_ICON_SIZE = ITEM_BG_SIZE * 1.1f;

		private Sized2DRectangleMesh nextArrow;

		private Sized2DRectangleMesh prevArrow;

		private CategoryHeader header;

		/// <summary>
		/// Slots in page order; list position i is the offset from shop.BaseIndex, which DoUpdate
		/// relies on when picking the selected slot.
		/// </summary>
		private List<ItemData> items = new List<ItemData>();

		/// <summary>
		/// This shop item is one of the 10 items displayed at
		/// the same time in the shop. It contains the background
		/// and the item icon.
		/// </summary>
		private class ItemData : RenderItem
		{
			private Sized2DRectangleMesh bgMesh;

			private Sized2DRectangleMesh icon;

			/// <summary>
			/// Position within the page; the slot shows shop.Items[shop.BaseIndex + index].
			/// </summary>
			private int index;

			private Shop shop;

			public ItemData(Shop shop, int index)
			{
				this.shop = shop;
				this.index = index;

				icon = new Sized2DRectangleMesh(ITEM_BG_SIZE, null);

				// The SimpleMask shader pairs the icon texture with the mask texture that
				// UpdateData appends as a second texture.
				icon.Shader = Quasar.Shaders.ShaderManager.Shaders["SimpleMask"];

				addMesh(icon);

				bgMesh = new Sized2DRectangleMesh(ITEM_BG_SIZE, Quasar.Textures.TextureManager.Textures["GUI/Shop/IconBG"]);

				addMesh(bgMesh);
			}

			public void UpdateData()
			{
				// Slots past the end of the list are hidden, e.g. with 23 items and BaseIndex 20
				// only slots 0 to 2 stay visible.
				if (shop.Items.Count - shop.BaseIndex > index)
				{
					Visible = true;

					SkinManager.Skin skin = shop.Items[shop.BaseIndex + index];

					bool canBuy = SkinManager.Instance.CanBuy(skin);
					// Default skins count as owned even when IsUnlocked is false.
					bool unlocked = skin.IsDefault || skin.IsUnlocked;
					bool current = SkinManager.Instance.GetCurrentSkin(shop.CurrentCategory) == skin;

					// Reset to white on every refresh because the crosshair case tints the icon;
					// otherwise a reused slot would keep an earlier crosshair's color.
					icon.Diffuse = Vector3.One;

					// The three gun categories share one icon folder, and crosshairs share a
					// single texture told apart only by tint; a category not listed keeps the
					// previous texture.
					switch (shop.CurrentCategory)
					{
						case SkinManager.SkinCategory.Pistol:
							icon.Texture = TextureManager.Textures["ShopIcons/Guns/" + skin.Name];
							break;
						case SkinManager.SkinCategory.SMG:
							icon.Texture = TextureManager.Textures["ShopIcons/Guns/" + skin.Name];
							break;
						case SkinManager.SkinCategory.AssaultRifle:
							icon.Texture = TextureManager.Textures["ShopIcons/Guns/" + skin.Name];
							break;
						case SkinManager.SkinCategory.Target:
							icon.Texture = TextureManager.Textures["ShopIcons/Target/" + skin.Name];
							break;
						case SkinManager.SkinCategory.SmallTarget:
							icon.Texture = TextureManager.Textures["ShopIcons/SmallTarget/" + skin.Name];
							break;
						case SkinManager.SkinCategory.SpecialEffect:
							icon.Texture = TextureManager.Textures["ShopIcons/SpecialEffect/" + skin.Name];
							break;
						case SkinManager.SkinCategory.Crosshair:
							icon.Texture = TextureManager.Textures["ShopIcons/Crosshair"];
							icon.Diffuse = (skin as SkinManager.CrosshairSkin).Color;
							break;
					}

					// UpdateData runs on every shop change, so the mask is appended only when it
					// is missing instead of piling up extra textures.
					if (icon.FirstMaterial.Textures.Count < 2)
					{
						icon.FirstMaterial.Textures.Add(Quasar.Textures.TextureManager.Textures["GUI/Shop/IconMask"]);
					}

					// Being the equipped skin takes precedence; otherwise unowned skins show as
					// affordable or locked, and owned ones get the plain background.
					if (current)
					{
						bgMesh.Texture = TextureManager.Textures["GUI/Shop/IconBGCurrent"];
					}
					else if (!unlocked)
					{
						if (canBuy)
						{
							bgMesh.Texture = TextureManager.Textures["GUI/Shop/IconBGUnlocked"];
						}
						else
						{
							bgMesh.Texture = TextureManager.Textures["GUI/Shop/IconBGLocked"];
						}
					}
					else
					{
						bgMesh.Texture = TextureManager.Textures["GUI/Shop/IconBG"];
					}
				}
				else
				{
					Visible = false;
				}
			}

			protected override void DoUpdate()
			{
				base.DoUpdate();
			}
		}

		/// <summary>
		/// Displays the item title, a rendered preview of the item
		/// and its price.
		/// </summary>
		private class ItemDetails : RenderItem
		{
			private TextBoxMesh title;

			private TextBoxMesh price;

			private SkinManager.Skin currentItem;

			/// <summary>
			/// Write-only; any assignment, even of the same skin, marks the panel dirty so the next
			/// DoUpdate rebuilds texts and preview.
			/// </summary>
			public SkinManager.Skin CurrentItem
			{
				set
				{
					currentItem = value;
					dirty = true;
				}
			}

			private Vector2 size;

			private Shop shop;

			private RenderProcess rp;
			private RenderTarget2D target;
			private WeaponSkinScene weaponSkinScene;
			private Sized2DRectangleMesh weaponRectangle;

			public ItemDetails(Shop shop, Vector2 size)
			{
				this.size = size;
				this.shop = shop;

				Quasar.Global.Layout2D.LayoutData area = new Quasar.Global.Layout2D.LayoutData(size);

				Quasar.Global.Layout2D.InsideBorderLayout(area, 0, out area);

				Quasar.Global.Layout2D.LayoutData upperArea, priceArea;

				// Reserves a 100-high band for the price, then splits the rest into the title band
				// and the area below it.
				Quasar.Global.Layout2D.VerticalFloatFixedLayout(area, 100, 2, out priceArea, out upperArea);

				Quasar.Global.Layout2D.LayoutData titleArea, lowerArea;

				Quasar.Global.Layout2D.VerticalFixedFloatLayout(upperArea, DETAILS_ICON_BG_SIZE.Y, 20, out titleArea, out lowerArea);

				addMesh(new Quasar.GameUtils.Meshes.HUDDetailRectangle(new Vector2(size.X + 20, size.Y + 20)));
				
				title = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, titleArea, 1, VerticalAlignment.Top), 40, false);

				title.Text = "DETAILS_TITLE";

				addMesh(title);

				price = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, priceArea, 1, VerticalAlignment.Bottom), 40, true);

				addMesh(price);

				// The preview is drawn into its own render target the size of the content area,
				// cleared to transparent color and depth each pass, then shown through
				// weaponRectangle.
				target = RenderPass2D.CreateRenderTarget(area.size);

				rp = new RenderProcess(target);

				rp.FinalRenderPass.MustClearColor = true;
				rp.FinalRenderPass.BackgroundColor = new Microsoft.Xna.Framework.Color(0, 0, 0, 0);
				rp.FinalRenderPass.MustClearDepth = true;

				weaponSkinScene = new WeaponSkinScene(area.size);

				rp.addSource(weaponSkinScene);

				// Registers the preview process and scene with whichever section is current when
				// the panel is built, so the shop must be created inside the section that displays
				// it.
				BaseGame.Instance.CurrentGameSection.AddExtraRenderProcess(rp);
				BaseGame.Instance.CurrentGameSection.AddScene(weaponSkinScene, false);

				weaponRectangle = new Sized2DRectangleMesh(area, target);
				addMesh(weaponRectangle);
			}

			/// <summary>
			/// Starts true so the first update with a non-null item fills the panel.
			/// </summary>
			private bool dirty = true;

			protected override void DoUpdate()
			{
				// With no item the panel is left untouched and stays dirty until an item arrives.
				if (currentItem != null && dirty)
				{
					price.StringBuilder.Length = 0;

					// Owned items get an empty price line; the builder was cleared just above.
					if (!currentItem.IsDefault && !currentItem.IsUnlocked)
					{
						price.StringBuilder.Append(Quasar.Language.LanguageExtender.Translate("PRICE"));
						price.StringBuilder.Append(": ");
						price.StringBuilder.AppendNumber(currentItem.Price, Quasar.Global.AppendNumberOptions.FixFromRight);
					}

					title.Text = Quasar.Language.LanguageExtender.Translate(currentItem.Description);

					bool canBuy = SkinManager.Instance.CanBuy(currentItem);

					// Unaffordable prices are dimmed toward red (0.7, 0.5, 0.5); affordable ones
					// stay white.
					price.Diffuse = new Microsoft.Xna.Framework.Vector3(canBuy ? 1 : 0.7f, canBuy ? 1 : 0.5f, canBuy ? 1 : 0.5f);

					dirty = false;

					// The 3D preview is refreshed only when the item changes, not every frame.
					weaponSkinScene.Update(shop.CurrentCategory, currentItem);
				}

				base.DoUpdate();
			}
		}

		/// <summary>
		/// Display the currency.
		/// </summary>
		private class GlobalState : RenderItem
		{
			private TextBoxMesh currentMoney;

			private Vector2 size;

			public GlobalState(Vector2 size)
			{
				this.size = size;

				Quasar.Global.Layout2D.LayoutData area = new Quasar.Global.Layout2D.LayoutData(size);

				currentMoney = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, area, 1, VerticalAlignment.Top), 60, true);

				addMesh(currentMoney);
			}

			protected override void DoUpdate()
			{
				// Rebuilt every frame rather than on change, so the readout follows
				// SkinManager.Instance.Money without any notification.
				currentMoney.StringBuilder.Length = 0;

				currentMoney.StringBuilder.Append(Quasar.Language.LanguageManager.Texts["MONEY"]);
				currentMoney.StringBuilder.Append(": ");
				currentMoney.StringBuilder.AppendNumber(SkinManager.Instance.Money, Quasar.Global.AppendNumberOptions.FixFromRight);

				base.DoUpdate();
			}
		}

		/// <summary>
		/// Shows the translated category title with the left and right menu input glyphs placed
		/// near either end of the given width.
		/// </summary>
		private class CategoryHeader : RenderItem
		{
			private TextMesh categoryText;

			public CategoryHeader(float width)
			{
				categoryText = new TextMesh(GameTemplate.TitleFont, new TextDrawProperties(HorizontalAlignment.Right), 40, false);
				categoryText.Scale = 0.6f;
				categoryText.Offset = new Vector2(0.5f);
				addMesh(categoryText);

				TextMesh arrowLeft = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(HorizontalAlignment.Left), 2, false);
				arrowLeft.Text = Quasar.Input.InputManager.GetInputGlyph(Quasar.Input.InputManager.MenuInputCodes.MenuVLeft).ToString();
				// Glyphs sit 4.5 units in from each edge of the header width.
				arrowLeft.Offset = new Vector2(-width * 0.5f + 4.5f, 10.5f);
				addMesh(arrowLeft);

				TextMesh arrowRight = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(HorizontalAlignment.Center), 2, false);
				arrowRight.Text = Quasar.Input.InputManager.GetInputGlyph(Quasar.Input.InputManager.MenuInputCodes.MenuVRight).ToString();
				arrowRight.Offset = new Vector2(width * 0.5f - 4.5f, 10.5f);
				addMesh(arrowRight);
			}

			/// <summary>
			/// Write-only; stores nothing, only replaces the displayed translated title.
			/// </summary>
			public SkinManager.SkinCategory Category
			{
				set
				{
					categoryText.Text = Quasar.Language.LanguageExtender.Translate(SkinManager.GetSkinCategoryTitleText(value));
				}
			}
		}

		public ShopItem(Shop shop)
		{
			this.shop = shop;

			RenderItem grid = new RenderItem();

			// Half-extents of the icon grid: width (75 + 144 + 16) * 0.5 = 117.5, height (360 + 8)
			// * 0.5 = 184.
			float iconsWidth = (75 + 2 * ITEM_BG_SIZE.X + 1 * ITEM_SPACING.X) * 0.5f;

			float iconsHeight = (5 * ITEM_BG_SIZE.Y + 4 * ITEM_SPACING.Y) * 0.5f;

			float itemsHeight = iconsHeight * 2 + ITEM_CATEGORY_HEIGHT;

			addMesh(new Quasar.GameUtils.Meshes.HUDRectangle(
				new Vector2(Quasar.Elements.Cameras.Camera2D.PseudoBackBufferWidth * 0.8f + 65, itemsHeight + 70)));
			grid.addMesh(new Quasar.GameUtils.Meshes.HUDDetailRectangle(new Vector2(iconsWidth * 2 + 30, iconsHeight * 2 + 30)));

			for (int i = 0; i < Shop.ITEMS_PER_PAGE; ++i)
			{
				// Row-major placement: slot i goes to column i % NUM_COLUMNS, row i / NUM_COLUMNS.
				int x = (i % Shop.NUM_COLUMNS);
				int y = (i / Shop.NUM_COLUMNS);

				ItemData current = new ItemData(shop, i);

				// Centers two columns on zero: x is -44 for column 0 and +44 for column 1; rows
				// run from y = 148 for row 0 down to -148 for row 4.
				current.Transform.Translation = new Vector3((x + 0.5f - 1) * ITEM_BG_SIZE.X + (x - 0.5f) * ITEM_SPACING.X,
					iconsHeight - (y + 0.5f) * ITEM_BG_SIZE.Y - (y) * ITEM_SPACING.Y, 0);

				this.items.Add(current);
				grid.addChild(current);
			}

			selectionIcon = new Sized2DRectangleMesh(SELECTION_ICON_SIZE, TextureManager.Textures["GUI/Shop/SelectionIcon"]);
			// Forced alpha and very critical priority keep the frame's transparency and rendering
			// distinct from the slot meshes under it.
			selectionIcon.FirstMaterial.SetForcedAlpha(true);
			selectionIcon.FirstMaterial.RenderPriority = Material.Priority.VeryCritical;

			RenderItem shopArrows = new RenderItem();

			nextArrow = new Sized2DRectangleMesh(new Vector2(50, 32), TextureManager.Textures["GUI/Shop/SelectorArrow"]);
			// Next arrow sits just below the grid, the previous arrow just above it, flipped to
			// point up.
			nextArrow.Offset = new Vector2(0, -iconsHeight - 15);
			shopArrows.addMesh(nextArrow);

			prevArrow = new Sized2DRectangleMesh(new Vector2(50, 32), TextureManager.Textures["GUI/Shop/SelectorArrow"]);
			prevArrow.Offset = new Vector2(0, iconsHeight + 12);
			prevArrow.FlipY = true;
			shopArrows.addMesh(prevArrow);

			selectionIconItem = new RenderItem(selectionIcon);

			grid.addChild(selectionIconItem);
			grid.addChild(shopArrows);

			// Shifts the grid so its left half-extent lines up with -0.4 of the pseudo back-buffer
			// width.
			grid.Transform.Translation = new Vector3(-Quasar.Elements.Cameras.Camera2D.PseudoBackBufferWidth * 0.4f + iconsWidth, -22.5f, 0);

			addChild(grid);

			header = new CategoryHeader(iconsWidth * 2 + 40);
			header.Transform.Translation = new Vector3(-Quasar.Elements.Cameras.Camera2D.PseudoBackBufferWidth * 0.4f + iconsWidth, itemsHeight * 0.5f, 0);
			header.Category = shop.CurrentCategory;

			addChild(header);

			// The details panel fills the width left of the frame after the grid and margins are
			// taken out.
			itemDetails = new ItemDetails(shop,
				new Vector2(Quasar.Elements.Cameras.Camera2D.PseudoBackBufferWidth * 0.8f - 2 * iconsWidth - 20 - 8, itemsHeight - 60 - 8));
			itemDetails.Transform.Translation = new Vector3(iconsWidth + 20, 40, 0);
			addChild(itemDetails);

			globalState = new GlobalState(new Vector2(Quasar.Elements.Cameras.Camera2D.PseudoBackBufferWidth * 0.8f - 2 * iconsWidth - 40, 40));
			globalState.Transform.Translation = new Vector3(iconsWidth + 20, -itemsHeight * 0.5f + 24, 0);
			addChild(globalState);

			shop.OnChange += new Action(OnChange);

			Transform.Translation = new Vector3(0, -25, 0);

			// Mirrors OnChange for the initial state, without the scale bump or move sound.
			itemDetails.CurrentItem = shop.CurrentItem;

			// Previous arrow is hidden on the first page; next arrow shows only when items remain
			// past this page.
			prevArrow.Alpha = shop.BaseIndex == 0 ? 0 : 1;
			nextArrow.Alpha = shop.Items.Count > shop.BaseIndex + Shop.ITEMS_PER_PAGE ? 1 : 0;

			foreach (ItemData item in this.items)
			{
				item.UpdateData();
			}
		}

		private void OnChange()
		{
			// Bumps the frame to 1.2; DoUpdate eases it back toward 1.1 by 10% per frame (1.2,
			// 1.19, 1.181, ...), giving a short pulse.
			selectionIconItem.Transform.Scale = new Vector3(1.2f);

			itemDetails.CurrentItem = shop.CurrentItem;

			header.Category = shop.CurrentCategory;

			prevArrow.Alpha = shop.BaseIndex == 0 ? 0 : 1;
			nextArrow.Alpha = shop.Items.Count > shop.BaseIndex + Shop.ITEMS_PER_PAGE ? 1 : 0;

			foreach (ItemData item in this.items)
			{
				item.UpdateData();
			}

			Quasar.GameUtils.Template.GameTemplate.MoveAudio.Start();
		}

		protected override void DoUpdate()
		{
			// Requires CurrentIndex to lie within the current page; an index outside BaseIndex to
			// BaseIndex + items.Count - 1 would be out of range here.
			ItemData selectedItem = items[shop.CurrentIndex - shop.BaseIndex];

			selectionIconItem.Transform.Translation = selectedItem.Transform.Translation;
			
			// Frame-rate dependent easing: a fixed 10% of the remaining gap each update.
			selectionIconItem.Transform.Scale = Vector3.Lerp(selectionIconItem.Transform.Scale, new Vector3(1.1f), 0.1f);

			base.DoUpdate();
		}
	}
}
