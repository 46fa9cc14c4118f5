/*
 * Keeps the arcade skin catalog, the player's money, the selected skin per category and which
 * skins are unlocked, in one lazily created instance. The first read of Instance builds the
 * catalog from the "Skins" XML content asset, where each root child is a category and each
 * grandchild a skin built by Skin.ParseXml. It then reads the saved file to restore money,
 * selections and unlocks over the catalog defaults. Buy spends money and unlocks a skin. Save
 * hands saveData to the storage manager, which writes money, each category's current skin name and
 * its unlocked skin names back to the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using Quasar.ContentPipeline;
using Quasar.GameUtils.Logic.Common;
using Quasar.GameUtils.Storage;
using Quasar.Global;
using Quasar.Globals;
using Microsoft.Xna.Framework;
using static FiringRange.Logic.Stage.Weapon;

namespace FiringRange.Logic.Mode.Arcade
{
  class SkinManager
  {
    /// <summary>
    /// Isolated-storage file that loadData reads and saveData overwrites.
    /// </summary>
    const string DATA_FILE = "skin_data.xml";

    static SkinManager instance;

    /// <summary>
    /// Catalog per category, in XML order; filled in the constructor and not added to anywhere else
    /// here.
    /// </summary>
    Dictionary<SkinCategory, List<Skin>> skins;
    /// <summary>
    /// Selected skin per category; every category key in skins also has a key here, with a null
    /// value when there is no default.
    /// </summary>
    Dictionary<SkinCategory, Skin> currentSkin;
    /// <summary>
    /// Player currency: restored by loadData, raised by IncMoney and lowered by Buy.
    /// </summary>
    long money;
    public static SkinManager Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new SkinManager();
          // Load runs only after the constructor because loadData resolves saved names against the
          // catalog the constructor built.
          instance.Load();
        }

        return instance;
      }
    }

    public long Money
    {
      get { return money; }
    }


    /// <summary>
    /// Returns null, not an empty list, for a category the XML did not define.
    /// </summary>
    public List<Skin> GetSkins(SkinCategory skinCategory)
    {
      List<Skin> ret = null;
      skins.TryGetValue(skinCategory, out ret);
      return ret;
    }

    #region Construction

    /// <summary>
    /// Member names match the element names that ParseSkinCategory and GetSkinCategoryText
    /// translate.
    /// </summary>
    public enum SkinCategory
    {
      Pistol,
      SMG,
      AssaultRifle,
      Target,
      SmallTarget,
      Crosshair,
      SpecialEffect,
      Count
    }

    /// <summary>
    /// Shared skin data read from XML attributes; the unlocked flag is runtime state, set by Buy or
    /// loadData and persisted only through saveData.
    /// </summary>
    public class Skin
    {
      string name;
      string description;
      bool isDefault;
      int price;

      bool isUnlocked;

      public string Name
      {
        get { return name; }
      }

      public string Description
      {
        get { return description; }
      }

      public bool IsDefault
      {
        get { return isDefault; }
      }

      public int Price
      {
        get { return price; }
      }

      public bool IsUnlocked
      {
        get { return isUnlocked; }
      }

      public void Unlock()
      {
        isUnlocked = true;
      }

      /// <summary>
      /// Protected, so usable instances are the subclasses, normally created through ParseXml.
      /// </summary>
      protected Skin()
      {
      }

      protected virtual void parseXml(XElement xe)
      {
        name = xe.GetAttribute("name");
        // The description is a text key built from the name, e.g. name "gold" gives "SKIN_GOLD".
        description = "SKIN_" + name.ToUpper();
        isDefault = xe.ParseBoolAttribute("isDefault");
        price = xe.ParseIntAttribute("price");
      }

      /// <summary>
      /// Picks the subclass from the element name and lets its parseXml override fill the fields.
      /// Any other element name returns null without reading anything.
      /// </summary>
      public static Skin ParseXml(XElement xe)
      {
        Skin ret = null;

        switch (xe.Name.LocalName)
        {
          case "ObjectSkin":
            ret = new ObjectSkin();
            break;

          case "CrosshairSkin":
            ret = new CrosshairSkin();
            break;

          case "SpecialEffectSkin":
            ret = new SpecialEffectSkin();
            break;
        }

        // The constructor reads IsDefault on the result, so every skin element in the catalog must
        // use one of the three names above.
        if (ret != null)
          ret.parseXml(xe);

        return ret;
      }
    }

    /// <summary>
    /// Skin carrying up to three texture asset names and a shader name, each read from an
    /// attribute.
    /// </summary>
    public class ObjectSkin : Skin
    {
      public string Texture
      {
        get { return texture; }
      }

      string texture;

      public string Texture2
      {
        get { return texture2; }
      }

      string texture2;

      public string Texture3
      {
        get { return texture3; }
      }

      string texture3;

      public string Shader
      {
        get { return shader; }
      }

      string shader;

      public ObjectSkin()
      {
      }

      protected override void parseXml(XElement xe)
      {
        // The base call runs first so name, description, default flag and price are set before the
        // subclass fields.
        base.parseXml(xe);

        texture = xe.GetAttribute("texture");
        texture2 = xe.GetAttribute("texture2");
        texture3 = xe.GetAttribute("texture3");
        shader = xe.GetAttribute("shader");
      }
    }

    public class CrosshairSkin : Skin
    {
      Vector3 color;
      public Vector3 Color
      {
        get { return color; }
      }

      public CrosshairSkin()
      {
      }

      protected override void parseXml(XElement xe)
      {
        base.parseXml(xe);

        // Tint read from the "color" attribute as a three-component vector.
        color = xe.ParseColor3Attribute("color");
      }
    }

    public class SpecialEffectSkin : Skin
    {
      public enum SpecialEffects
      {
        Standard,
        NightVision,
        OldSchool,
        BlackWhite,
        Acid
      }

      SpecialEffects specialEffect;

      public SpecialEffects SpecialEffect
      {
        get { return specialEffect; }
      }

      public SpecialEffectSkin()
      {
      }

      protected override void parseXml(XElement xe)
      {
        base.parseXml(xe);

        string name = xe.GetAttribute("special_effect");

        // An unknown or missing value falls back to Standard, e.g. "Sepia" gives Standard.
        switch (name)
        {
          case "Standard":
            specialEffect = SpecialEffects.Standard;
            break;

          case "NightVision":
            specialEffect = SpecialEffects.NightVision;
            break;

          case "OldSchool":
            specialEffect = SpecialEffects.OldSchool;
            break;

          case "BlackWhite":
            specialEffect = SpecialEffects.BlackWhite;
            break;

          case "Acid":
            specialEffect = SpecialEffects.Acid;
            break;

          default:
            specialEffect = SpecialEffects.Standard;
            break;
        }
      }
    }

    SkinManager()
    {
      // The capacities are only initial sizes; both dictionaries grow past 5.
      skins = new Dictionary<SkinCategory, List<Skin>>(5);
      currentSkin = new Dictionary<SkinCategory, Skin>(5);

      XmlSource xmlSource = Engine.ContentManager.Load<XmlSource>("Skins");
      XDocument doc = XDocument.Parse(xmlSource.XmlCode);

      SkinCategory skinCategory;
      List<Skin> currSkins;
      Skin tmpSkin;
      foreach (XElement xe in doc.Root.Elements())
      {
        // Unrecognised names map to Pistol, so each category must appear once with a recognised
        // name; a repeated key makes skins.Add throw.
        skinCategory = ParseSkinCategory(xe.Name.LocalName);
        currSkins = new List<Skin>();
        skins.Add(skinCategory, currSkins);
        // Stays null when a category has no default skin. saveData then writes no current skin
        // for it.
        currentSkin.Add(skinCategory, null);

        foreach (XElement xe2 in xe.Elements())
        {
          tmpSkin = Skin.ParseXml(xe2);
          currSkins.Add(tmpSkin);
          // If several skins in a category are marked default, the last one becomes current.
          if (tmpSkin.IsDefault)
            currentSkin[skinCategory] = tmpSkin;
        }
      }
    }
    #endregion

    /// <summary>
    /// Stores the skin as given, with no check that it belongs to the category or is unlocked.
    /// </summary>
    public void SetCurrentSkin(SkinCategory skinCategory, Skin skin)
    {
      currentSkin[skinCategory] = skin;
    }

    public Skin GetCurrentSkin(SkinCategory skinCategory)
    {
      // The indexer throws for a category missing from the XML, unlike GetSkins, which returns
      // null.
      return currentSkin[skinCategory];
    }

    public void IncMoney(long amount)
    {
      // No bounds check: a negative amount lowers money and may take it below zero.
      money += amount;
    }

    /// <summary>
    /// Linear search with case-sensitive comparison; returns the first skin with that name, or
    /// null.
    /// </summary>
    public Skin GetSkin(SkinCategory skinCategory, string name)
    {
      List<Skin> skins = GetSkins(skinCategory);

      if (skins == null)
        return null;

      foreach (Skin skin in skins)
      {
        if (skin.Name == name)
          return skin;
      }

      return null;
    }

    /// <summary>
    /// Default and already unlocked skins are never buyable; otherwise price must not exceed money,
    /// e.g. money 500 and price 500 gives true.
    /// </summary>
    public bool CanBuy(Skin skin)
    {
      if (skin.IsDefault || skin.IsUnlocked)
        return false;

      return skin.Price <= money;
    }

    /// <summary>
    /// Repeats the CanBuy checks; with too little money nothing changes. Nothing is persisted until
    /// Save is called.
    /// </summary>
    public void Buy(Skin skin)
    {
      if (skin.IsDefault || skin.IsUnlocked)
        return;

      if (money >= skin.Price)
      {
        money -= skin.Price;
        skin.Unlock();
      }
    }

    /// <summary>
    /// Names missing from the catalog are ignored, so a save file can still hold skins the catalog
    /// has dropped.
    /// </summary>
    void unlockSkin(SkinCategory skinCategory, string name)
    {
      Skin skin = GetSkin(skinCategory, name);

      if (skin == null)
        return;

      skin.Unlock();
    }

    public void Save(bool now)
    {
      // now selects a blocking write instead of a non-blocking one; the priority is Low either
      // way.
      StorageManager.Instance.Post(saveData, null, now ? StorageManager.IOType.BlockingWrite : StorageManager.IOType.NonBlockingWrite, StorageManager.IOPriority.Low);
    }

    void Load()
    {
      StorageManager.Instance.Exec(loadData, null, StorageManager.IOType.BlockingRead);
    }

    void loadData(IsolatedStorageFile container, object data)
    {
      // Without a container nothing is loaded and the catalog defaults stay.
      if (container == null)
        return;

      // With no save file, money stays 0 and the default skins stay current.
      if (container.FileExists(DATA_FILE))
      {
        try
        {
          using (Stream stream = container.OpenFile(DATA_FILE, FileMode.Open))
          {
            XDocument doc = XDocument.Load(stream);

            // Values are applied while reading, so if a later step throws, the money and skins
            // already set stay set, since the catch ignores the error.
            money = doc.Root.ParseLongAttribute("money");

            SkinCategory skinCategory;
            Skin tmpSkin;
            foreach (XElement xe in doc.Root.Elements())
            {
              // An unrecognised category name maps to Pistol, so its names are looked up in the
              // Pistol list.
              skinCategory = ParseSkinCategory(xe.Name.LocalName);

              if (xe.HasAttribute("current"))
              {
                // A current name missing from the catalog keeps that category's skin as it was.
                tmpSkin = GetSkin(skinCategory, xe.GetAttribute("current"));
                if (tmpSkin != null)
                  SetCurrentSkin(skinCategory, tmpSkin);
              }

              foreach (XElement xe2 in xe.Elements())
              {
                // Only unlocks; skins not listed in the file are never locked again.
                unlockSkin(skinCategory, xe2.GetAttribute("name"));
              }
            }
          }
        }
        catch (Exception)
        {
        }
      }
    }

    /// <summary>
    /// Writes every catalog category, including ones with no unlocked skins.
    /// </summary>
    void saveData(IsolatedStorageFile container, object data)
    {
      if (container == null)
        return;

      try
      {
        XDocument doc = new XDocument();
        XElement root = new XElement("Skins");
        root.SetLongAttribute("money", money);

        foreach (KeyValuePair<SkinCategory, List<Skin>> pair in skins)
        {
          XElement xe = new XElement(GetSkinCategoryText(pair.Key));
          // A category with no current skin gets no "current" attribute, so loading leaves that
          // category's selection untouched.
          if (currentSkin[pair.Key] != null)
            xe.SetAttribute("current", currentSkin[pair.Key].Name);

          foreach (Skin skin in pair.Value)
          {
            // Only unlocked skins are listed; a default skin is recorded only as the current
            // selection.
            if (!skin.IsUnlocked)
              continue;

            XElement xe2 = new XElement("Skin");
            xe2.SetAttribute("name", skin.Name);

            xe.Add(xe2);
          }

          root.Add(xe);
        }

        doc.Add(root);

        // FileMode.Create replaces any existing file.
        using (Stream stream = container.OpenFile(DATA_FILE, FileMode.Create))
        {
          doc.Save(stream);
        }
      }
      catch
      {
        // The storage manager reports the failed save.
        throw;
      }
    }

    #region Helpers
    /// <summary>
    /// Unknown names fall back to Pistol.
    /// </summary>
    static SkinCategory ParseSkinCategory(string name)
    {
      switch (name)
      {
        case "Pistol":
          return SkinCategory.Pistol;

        case "SMG":
          return SkinCategory.SMG;

        case "AssaultRifle":
          return SkinCategory.AssaultRifle;

        case "Target":
          return SkinCategory.Target;

        case "SmallTarget":
          return SkinCategory.SmallTarget;

        case "Crosshair":
          return SkinCategory.Crosshair;

        case "SpecialEffect":
          return SkinCategory.SpecialEffect;

        default:
          return SkinCategory.Pistol;
      }
    }

    /// <summary>
    /// Inverse of ParseSkinCategory; the returned text becomes the element names in the save file,
    /// so both switches must stay in step for a save to load back.
    /// </summary>
    public static string GetSkinCategoryText(SkinCategory skinCategory)
    {
      switch (skinCategory)
      {
        case SkinCategory.Pistol:
          return "Pistol";

        case SkinCategory.SMG:
          return "SMG";

        case SkinCategory.AssaultRifle:
          return "AssaultRifle";

        case SkinCategory.Target:
          return "Target";

        case SkinCategory.SmallTarget:
          return "SmallTarget";

        case SkinCategory.Crosshair:
          return "Crosshair";

        case SkinCategory.SpecialEffect:
          return "SpecialEffect";

        default:
          return "Pistol";
      }
    }

    /// <summary>
    /// Returns a text key for the category title; unknown values get the pistol key.
    /// </summary>
    public static string GetSkinCategoryTitleText(SkinCategory skinCategory)
    {
      switch (skinCategory)
      {
        case SkinCategory.Pistol:
          return "PISTOL_TITLE";

        case SkinCategory.SMG:
          return "SMG_TITLE";

        case SkinCategory.AssaultRifle:
          return "ASSAULTRIFLE_TITLE";

        case SkinCategory.Target:
          return "TARGET_TITLE";

        case SkinCategory.SmallTarget:
          return "SMALL_TARGET_TITLE";

        case SkinCategory.Crosshair:
          return "CROSSHAIR_TITLE";

        case SkinCategory.SpecialEffect:
          return "SPECIALEFFECT_TITLE";

        default:
          return "PISTOL_TITLE";
      }
    }

    /// <summary>
    /// Weapon types other than these three fall back to the Pistol category.
    /// </summary>
    public static SkinCategory GetSkinCategoryForWeapon(WeaponTypes weaponType)
    {
      switch (weaponType)
      {
        case WeaponTypes.Pistol:
          return SkinCategory.Pistol;

        case WeaponTypes.SMG:
          return SkinCategory.SMG;

        case WeaponTypes.AssaultRifle:
          return SkinCategory.AssaultRifle;
      }

      return SkinCategory.Pistol;
    }

    #endregion
  }
}
