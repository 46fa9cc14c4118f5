// Stand-in for part of the Quasar engine: the XML config file and its sections
// (Quasar.GameUtils.Config).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml;
using System.Xml.Linq;
using Quasar.GameUtils.Storage;

namespace Quasar.GameUtils.Config
{
    /// <summary>A named config value; the typed item is ConfigParameter&lt;T&gt;.</summary>
    public abstract class ConfigParameter
    {
        protected ConfigParameter(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>The value as stored in the file (invariant culture).</summary>
        internal abstract string ValueText { get; set; }

        public static ConfigParameter<bool> CreateBoolParameter(string name, bool defaultValue)
        {
            return new ConfigParameter<bool>(name, defaultValue);
        }

        public static ConfigParameter<float> CreateFloatParameter(string name, float defaultValue)
        {
            return new ConfigParameter<float>(name, defaultValue);
        }
    }

    public class ConfigParameter<T> : ConfigParameter
    {
        public ConfigParameter(string name, T defaultValue)
            : base(name)
        {
            Value = defaultValue;
        }

        /// <summary>Changes memory only; the file is written by ConfigFile.Save.</summary>
        public T Value { get; set; }

        internal override string ValueText
        {
            get
            {
                if (Value is bool)
                    return (bool)(object)Value ? "true" : "false";
                return Convert.ToString(Value, CultureInfo.InvariantCulture);
            }
            set
            {
                Value = (T)Convert.ChangeType(value.Trim(), typeof(T), CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// A named group of config items. Gather copies the live settings into the items (before a save);
    /// Apply copies the items onto the live settings (after a load).
    /// </summary>
    public class ConfigSection
    {
        readonly List<ConfigParameter> items = new List<ConfigParameter>();

        public ConfigSection(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        internal List<ConfigParameter> Items
        {
            get { return items; }
        }

        public void AddItem(ConfigParameter item)
        {
            items.Add(item);
        }

        /// <summary>The item of that name and type, or null.</summary>
        public ConfigParameter<T> GetItem<T>(string name)
        {
            foreach (ConfigParameter item in items)
            {
                if (item.Name == name)
                    return item as ConfigParameter<T>;
            }
            return null;
        }

        protected virtual void Gather()
        {
        }

        /// <summary>Lets ConfigFile run the protected Gather before a save.</summary>
        internal void RunGather()
        {
            Gather();
        }

        public virtual void Apply()
        {
        }
    }

    /// <summary>
    /// The general settings: sound and music volume (Quasar.Audio) and vibration
    /// (Quasar.Input.Gamepad.VibrationEnabled).
    /// </summary>
    public class GeneralConfigSection : ConfigSection
    {
        const string SoundVolumeItem = "SoundVolume";
        const string MusicVolumeItem = "MusicVolume";
        const string VibrationItem = "VibrationEnabled";

        /// <summary>The two volumes are the defaults used until a load replaces them.</summary>
        public GeneralConfigSection(float soundVolume, float musicVolume)
            : base("General")
        {
            AddItem(ConfigParameter.CreateFloatParameter(SoundVolumeItem, soundVolume));
            AddItem(ConfigParameter.CreateFloatParameter(MusicVolumeItem, musicVolume));
            AddItem(ConfigParameter.CreateBoolParameter(VibrationItem, true));
        }

        public bool VibrationEnabled
        {
            get { return GetItem<bool>(VibrationItem).Value; }
            set { GetItem<bool>(VibrationItem).Value = value; }
        }

        protected override void Gather()
        {
            GetItem<float>(SoundVolumeItem).Value = Quasar.Audio.SoundVolume;
            GetItem<float>(MusicVolumeItem).Value = Quasar.Audio.MusicVolume;
            GetItem<bool>(VibrationItem).Value = Quasar.Input.Gamepad.VibrationEnabled;
        }

        public override void Apply()
        {
            Quasar.Audio.SoundVolume = GetItem<float>(SoundVolumeItem).Value;
            Quasar.Audio.MusicVolume = GetItem<float>(MusicVolumeItem).Value;
            Quasar.Input.Gamepad.VibrationEnabled = GetItem<bool>(VibrationItem).Value;
        }
    }

    /// <summary>
    /// An XML file in storage: &lt;root&gt;&lt;section&gt;&lt;item&gt;value&lt;/item&gt;...&lt;/section&gt;...&lt;/root&gt;.
    /// Save gathers every section then writes; Load reads the file when it exists, then applies every
    /// section (defaults when there is no file).
    /// </summary>
    public class ConfigFile
    {
        readonly string fileName;
        readonly string rootName;
        readonly List<ConfigSection> sections = new List<ConfigSection>();

        public ConfigFile(string fileName, string rootName)
        {
            this.fileName = fileName;
            this.rootName = rootName;
        }

        public void AddItem(ConfigSection section)
        {
            sections.Add(section);
        }

        public void Save()
        {
            foreach (ConfigSection section in sections)
                section.RunGather();
            StorageManager.Instance.Post(Write, null, StorageManager.IOType.BlockingWrite, StorageManager.IOPriority.Low);
        }

        public void Load()
        {
            StorageManager.Instance.Exec(Read, null, StorageManager.IOType.BlockingRead);
            foreach (ConfigSection section in sections)
                section.Apply();
        }

        void Write(IsolatedStorageFile container, object data)
        {
            if (container == null)
                return;

            XElement root = new XElement(XmlConvert.EncodeLocalName(rootName));
            foreach (ConfigSection section in sections)
            {
                XElement sectionElement = new XElement(XmlConvert.EncodeLocalName(section.Name));
                foreach (ConfigParameter item in section.Items)
                    sectionElement.Add(new XElement(XmlConvert.EncodeLocalName(item.Name), item.ValueText));
                root.Add(sectionElement);
            }

            using (Stream stream = container.OpenFile(fileName, FileMode.Create))
            {
                new XDocument(root).Save(stream);
            }
        }

        void Read(IsolatedStorageFile container, object data)
        {
            if (container == null || !container.FileExists(fileName))
                return;

            XDocument doc;
            using (Stream stream = container.OpenFile(fileName, FileMode.Open, FileAccess.Read))
            {
                doc = XDocument.Load(stream);
            }

            foreach (ConfigSection section in sections)
            {
                XElement sectionElement = doc.Root.Element(XmlConvert.EncodeLocalName(section.Name));
                if (sectionElement == null)
                    continue;

                foreach (ConfigParameter item in section.Items)
                {
                    XElement itemElement = sectionElement.Element(XmlConvert.EncodeLocalName(item.Name));
                    if (itemElement == null)
                        continue;
                    try
                    {
                        item.ValueText = itemElement.Value;
                    }
                    catch (Exception)
                    {
                        Console.Error.WriteLine("config: bad value for " + section.Name + "/" + item.Name);
                    }
                }
            }
        }
    }
}
