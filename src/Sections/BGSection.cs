/*
 * Section at background priority whose only scene is the shared BGScene. Its static constructor
 * registers a dispose handler that disposes and nulls the instance. After that, HasInstance is
 * false and, unlike BGScene, Instance stays null.
 */
using FiringRange.Scenes;
using Quasar.GameUtils.Sections;
using Quasar.Global;
using Quasar.Scenes;

namespace FiringRange.Sections
{
    class BGSection : ExtraSection
    {
        static BGSection instance = new BGSection();

        public static BGSection Instance { get { return instance; } }
        public static bool HasInstance { get { return instance != null; } }

        public BGSection()
            : base(Priority.Background)
        {
        }

        static BGSection()
        {
            Quasar.Global.Engine.RegisterDisposeHandler(OnDispose);
        }

        private static void OnDispose()
        {
            instance.Dispose();
            instance = null;
        }

        public override void InitSection()
        {
            base.InitSection();
        }

        protected override void initScenes()
        {
            AddScene(BGScene.Instance, true);
        }
    }
}
