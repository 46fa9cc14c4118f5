// Stand-in for the Quasar engine's audio: no audio device exists and no sound ships, so sounds
// look up as null and playing does nothing; volumes and settings keep their values.
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace Quasar
{
    /// <summary>The game's volumes, 0 to 1.</summary>
    public static class Audio
    {
        public static float SoundVolume { get; set; } = 0.8f;

        public static float MusicVolume { get; set; } = 0.5f;
    }
}

namespace Quasar.Audios
{
    /// <summary>Sound effects by name; none ship, so every lookup gives null.</summary>
    public class SoundEffectManager
    {
        private SoundEffectManager()
        {
        }

        public static SoundEffectManager SoundEffects { get; } = new SoundEffectManager();

        public SoundEffect this[string name]
        {
            get { return null; }
        }
    }

    /// <summary>One sound; with no audio device it plays nothing.</summary>
    public class SimpleAudio
    {
        public SimpleAudio(SoundEffect sound)
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A sound with several voices so plays can overlap; it plays nothing.</summary>
    public class PooledAudio
    {
        public PooledAudio(SoundEffect sound, int poolSize)
        {
        }

        public float Speed { get; set; } = 1f;

        public float Pan { get; set; }

        public void Start()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A set of sounds of which one plays at a time; it plays nothing.</summary>
    public class GroupedAudio
    {
        private readonly List<SoundEffect> sounds = new List<SoundEffect>();

        public GroupedAudio()
        {
        }

        public float Pan { get; set; }

        public float Volume { get; set; } = 1f;

        public void AddAudio(SoundEffect sound)
        {
            sounds.Add(sound);
        }

        public void Start()
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace Quasar.GameUtils.Audio
{
    /// <summary>The music player; with no audio device it keeps its settings and plays nothing.</summary>
    public class XACTJukebox
    {
        private XACTJukebox()
        {
        }

        public static XACTJukebox Instance { get; } = new XACTJukebox();

        public float Volume { get; set; } = 1f;

        /// <summary>The song list last started, null once stopped.</summary>
        internal string Songlist { get; private set; }

        public void StartSonglist(string name)
        {
            Songlist = name;
        }

        public void Stop()
        {
            Songlist = null;
        }

        public void UpdateVolume()
        {
        }
    }
}
