// Stand-in for the Quasar engine's sections: game sections, GUI sections and extra sections,
// each holding the scenes that the frame loop updates and `screen` prints.
using System.Collections.Generic;
using Quasar.GUI;
using Quasar.Render;

namespace Quasar.GameUtils.Sections
{
    public enum InitType { Normal, ContentOnFirstInit }

    public enum Priority { Background, Foreground }

    /// <summary>The scenes of a section, in the order added.</summary>
    internal class SceneList
    {
        internal readonly List<Scene> Scenes = new List<Scene>();

        internal void Add(Scene scene)
        {
            if (scene != null && !Scenes.Contains(scene))
                Scenes.Add(scene);
        }

        /// <summary>Updates every enabled scene, whatever the section's MainLoop did.</summary>
        internal void Update()
        {
            foreach (Scene scene in Scenes.ToArray())
                if (scene.Enabled)
                    scene.Update();
        }
    }

    public class GameSection
    {
        readonly InitType initType;
        internal readonly SceneList SceneList = new SceneList();
        internal readonly List<RenderProcess> RenderProcesses = new List<RenderProcess>();
        protected RenderPass2D mainRenderPass;

        protected GameSection(InitType initType)
        {
            this.initType = initType;
            Id = -1;
        }

        internal GameSection(int id)
            : this(InitType.Normal)
        {
            Id = id;
        }

        public int Id { get; private set; }
        public RenderPass2D MainRenderPass { get { return mainRenderPass; } }

        /// <summary>Makes the section's content, unless whoever built it makes it (ContentOnFirstInit).</summary>
        public virtual void InitSection()
        {
            if (initType == InitType.ContentOnFirstInit)
                return;
            initScenes();
            initRenderProcesses();
        }

        protected virtual void initScenes() { }
        protected virtual void initRenderProcesses() { }
        public virtual void MainLoop() { }

        public virtual void Dispose() { }

        public void AddScene(Scene scene, bool flag) { SceneList.Add(scene); }
        public void AddScene(Scene scene) { SceneList.Add(scene); }
        public void AddExtraRenderProcess(RenderProcess process) { RenderProcesses.Add(process); }

        internal void UpdateScenes() { SceneList.Update(); }
    }

    public class GUISection : GameSection
    {
        public GUISection(int id, Quasar.GUI.Layout layout)
            : base(id)
        {
            Layout = layout;
        }

        public Quasar.GUI.Layout Layout { get; private set; }

        protected override void initScenes()
        {
            AddScene(new LayoutScene(Layout), true);
        }

        public override void MainLoop()
        {
            Layout.Update();
        }
    }

    public class ExtraSection
    {
        internal readonly SceneList SceneList = new SceneList();
        bool initialized;

        public ExtraSection(Priority priority) { }

        internal void InitOnce()
        {
            if (initialized)
                return;
            initialized = true;
            InitSection();
        }

        public virtual void InitSection() { initScenes(); }
        protected virtual void initScenes() { }
        internal virtual void MainLoop() { }
        public void AddScene(Scene scene, bool flag) { SceneList.Add(scene); }
        public void Dispose() { }

        internal void UpdateScenes() { SceneList.Update(); }
    }

    /// <summary>The engine's award notices; the console prints them as they happen, so it shows nothing.</summary>
    public class AwardsSection : ExtraSection
    {
        static readonly AwardsSection instance = new AwardsSection();

        AwardsSection() : base(Priority.Foreground) { }

        public static AwardsSection Instance { get { return instance; } }
    }

    /// <summary>The console's score debugging overlay: never usable here.</summary>
    public class XBLIGDebugScoreSection<T> : ExtraSection where T : Quasar.GameUtils.Scores.XBLIGHighscore, new()
    {
        public XBLIGDebugScoreSection(Quasar.GameUtils.Scores.XBLIGScoreManager<T> manager) : base(Priority.Foreground) { }

        public static bool ReadyToUse { get { return false; } }
    }
}
