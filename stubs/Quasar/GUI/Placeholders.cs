// Stand-in for parts of the Quasar engine that the game imports but calls nothing from: one
// empty type per namespace, so that each `using` names a namespace that exists.
namespace Quasar.Content { public static class ContentNamespace { } }
namespace Quasar.GUI.Containers { public static class ContainersNamespace { } }
namespace Quasar.GUI.Controls.Behaviors { public static class BehaviorsNamespace { } }
namespace Quasar.GUI.Elements.GroupControls { public static class GroupControlElementsNamespace { } }
namespace Quasar.GameUtils.Template.Controls.Selectors { public static class SelectorsNamespace { } }
namespace Quasar.GameUtils.Template.Dialogs { public static class DialogsNamespace { } }
namespace Quasar.GameUtils.Template.Items._2D { public static class TemplateItemsNamespace { } }
namespace Quasar.GameUtils.Template.Learning { public static class TemplateLearningNamespace { } }
namespace Quasar.GameUtils.Menus.Menu { public static class MenuNamespace { } }
namespace QuasarExtension { public static class QuasarExtensionNamespace { } }
namespace QuasarGameUtilsExtensions { public static class GameUtilsExtensionsNamespace { } }
namespace Quasar.Common { public static class CommonNamespace { } }
namespace Quasar.Base.Configurations { public static class ConfigurationsNamespace { } }
namespace Quasar.GETC.Learning { public static class LearningNamespace { } }
