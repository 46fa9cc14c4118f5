/*
 * Drives a skin shop grid that is two columns wide, with pages of ten items. Each Update moves the
 * selection with the menu directions and cycles the skin category with the page buttons, which
 * reloads the list and resets the selection. It raises OnChange when either the selection or the
 * category moved. Pressing interact equips an owned or default skin, or in the full game buys it
 * if affordable, saves, and checks the completion awards; trial players instead get a dialog that
 * can start a purchase. Cancel or back raises OnCancel.
 */
using System;
using System.Collections.Generic;
using FiringRange.Logic.Mode.Arcade;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Quasar;
using Quasar.Audios;
using Quasar.Content;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Template;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Input;
using Quasar.Global;
using Quasar.GUI.Particles;
using Quasar.Textures;
using Quasar.Language;

namespace FiringRange.Template.Controls
{
	class Shop : InteractiveControl
	{
		#region Enums
		#endregion Enums

		#region Constants

		public const string Type = "Shop";

		public const int NUM_COLUMNS = 2;
		public const int NUM_ROWS = 5;

		/// <summary>
		/// Equals NUM_COLUMNS times NUM_ROWS; BaseIndex uses it to find the first item of the
		/// visible page.
		/// </summary>
		public const int ITEMS_PER_PAGE = 10;

		#endregion Constants

		#region Custom Events
		#endregion Custom Events

		#region Fields

		PooledAudio buySound;

		private SkinManager.SkinCategory currentCategory;
		#endregion Fields

		#region Properties
		public override string ControlType
		{
			get { return Type; }
		}

		public SkinManager.SkinCategory CurrentCategory
		{
			get { return currentCategory; }
		}

		#endregion Properties

		#region Events
		#endregion Events

		#region Initialization

		#endregion Initialization

		#region Input Handling
		public override bool CheckClick(ClickType type, Vector2 position)
		{
			return false;
		}
		#endregion Input Handling

		#region Events
		public event Action OnChange;
		public event Action OnCancel;
		#endregion

		#region Logic

		private List<SkinManager.Skin> items;
		private int currentIndex;
		private int baseIndex;

		public List<SkinManager.Skin> Items
		{
			get { return items; }
		}

		public int CurrentIndex
		{
			get { return currentIndex; }
		}

		public int BaseIndex
		{
			get { return baseIndex; }
		}

		public SkinManager.Skin CurrentItem
		{
			get { return items[currentIndex]; }
		}

		public Shop(Layout layout)
			: base(layout)
		{

			// currentCategory still holds its default value here, so the shop opens on the
			// category whose value is zero.
			items = SkinManager.Instance.GetSkins(currentCategory);

			buySound = new PooledAudio(SoundEffectManager.SoundEffects["BullseyeSound"], 3);
		}

		public void InvokeEvent()
		{
			if (OnChange != null)
				OnChange();
		}

		public override void Update()
		{
			int previousIndex = currentIndex;
			if (InputManager.MenuLeftRepeat())
			{
				if (currentIndex > 0)
					currentIndex--;
			}
			if (InputManager.MenuRightRepeat())
			{
				if (currentIndex < items.Count - 1)
					currentIndex++;
			}
			if (InputManager.MenuUpRepeat())
			{
				if (currentIndex >= NUM_COLUMNS)
					currentIndex -= NUM_COLUMNS;
			}
			if (InputManager.MenuDownRepeat())
			{
				// Down clamps to the last item instead of refusing to move, so with 9 items and
				// index 7 it moves to 8, not 9.
				if (currentIndex < items.Count)
					currentIndex = Math.Min(items.Count-1, currentIndex + NUM_COLUMNS);
			}

			
			var previousCategory = currentCategory;
			if (InputManager.MenuPrevPageRepeat())
			{
				// Adding the category count keeps the dividend non-negative, since C# % keeps the
				// sign of the left operand. 0 - 1 + 7 = 6 wraps to the last category.
				currentCategory = (SkinManager.SkinCategory)(((int)currentCategory - 1 + (int)SkinManager.SkinCategory.Count) % (int)SkinManager.SkinCategory.Count);
			}
			if (InputManager.MenuNextPageRepeat())
			{
				currentCategory = (SkinManager.SkinCategory)(((int)currentCategory + 1) % (int)SkinManager.SkinCategory.Count);
			}
			if (currentCategory != previousCategory)
			{
				items = SkinManager.Instance.GetSkins(currentCategory);
				this.currentIndex = 0;
			}

			// Integer division rounds down to a page start: index 13 gives base 10, and index 9
			// gives 0.
			this.baseIndex = this.currentIndex / ITEMS_PER_PAGE * ITEMS_PER_PAGE;

			if (previousIndex != currentIndex || currentCategory != previousCategory)
			{
				if (OnChange != null)
					OnChange();
			}

			PlayerIndex player = PlayerIndex.One;
			if (InputManager.MenuInteract(ref player))
			{
				// Owned or default skins are only equipped and saved; Save is called with false
				// here and with true after a purchase.
				if (CurrentItem.IsUnlocked || CurrentItem.IsDefault)
				{
					SkinManager.Instance.SetCurrentSkin(currentCategory, CurrentItem);
					SkinManager.Instance.Save(false);
					InvokeEvent();
				}
				else
				{
					if (!PlatformInterface.Instance.IsTrial)
					{

						if(SkinManager.Instance.CanBuy(CurrentItem))
						{
							buySound.Start();

							// Buy runs before SetCurrentSkin and Save(true), so the newly bought
							// skin is equipped and saved in the same step.
							SkinManager.Instance.Buy(CurrentItem);
							SkinManager.Instance.SetCurrentSkin(currentCategory, CurrentItem);
							SkinManager.Instance.Save(true);

							// award: show me the money
							bool goldFarmer = true;

							// goldFarmer stays true only if no category has a locked non-default
							// skin; the inner loop stops at the first such skin, which also marks
							// that category incomplete. ShowMeTheMoney is granted only when the
							// completed category is the one being shopped.
							for (int categoryIndex = 0; categoryIndex < (int)SkinManager.SkinCategory.Count; categoryIndex++)
							{
								bool completedCategory = true;

								var skins = SkinManager.Instance.GetSkins((SkinManager.SkinCategory)categoryIndex);

								foreach (var skin in skins)
								{
									if (skin.IsDefault || skin.IsUnlocked)
										continue;
									completedCategory = false;
									goldFarmer = false;
									break;
								}

								if (completedCategory && categoryIndex == (int)currentCategory)
								{
									foreach (var i in InputManager.PlayerIndices)
										AwardManager.Instance.UnlockAward(i, GameAwards.ShowMeTheMoney);
								}

							}

							if (goldFarmer)
							{
								foreach (var i in InputManager.PlayerIndices)
									AwardManager.Instance.UnlockAward(i, GameAwards.GoldFarmer);
							}
	
							InvokeEvent();
						}
						else
						{
							GameTemplate.LayoutCancelAudio.Start();
							Layout.ShowMessage(LanguageExtender.Translate("COULD_NOT_BUY"), LanguageExtender.Translate("NOT_ENOUGH_MONEY"));
						}
					}
					else
					{
						// Trial players cannot buy skins here; choosing Ok passes the pressing
						// player to TryBuy through OnPurchaseDialog.
						Layout.ShowDialog(LanguageManager.Texts["TRIAL_MODE_TITLE"], LanguageManager.Texts["SHOP_TRIAL"], DialogOptions.OkCancel, OnPurchaseDialog);
					}
				}
			}
            // The else keeps Cancel and Back from both raising OnCancel in the same frame.
            if (InputManager.MenuCancel())
			{
				if (OnCancel != null)
					OnCancel();
			}
			else if(InputManager.MenuBack())
			{
				if (OnCancel != null)
					OnCancel();
			}
		}


		private void OnPurchaseDialog(DialogResult result, PlayerIndex whoPressed)
		{
			if (result == DialogResult.Ok)
			{
				PlatformInterface.Instance.TryBuy(whoPressed, Layout);
			}
		}
		#endregion Logic

		#region Memory Management

		/// <summary>
		/// Clearing the events drops the subscriber references, so a disposed shop no longer calls
		/// back into them.
		/// </summary>
		public override void Dispose()
		{
			if (buySound != null)
			{
				buySound.Dispose();
				buySound = null;
			}
			OnCancel = null;
			OnChange = null;
			base.Dispose();
		}

		#endregion Memory Management
	}
}
