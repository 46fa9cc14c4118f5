using Quasar.GUI.Controls;
using Quasar.GUI.Elements;

namespace FiringRange.Template
{
    /// <summary>
    /// Dialog node of the extended game template: the template's dialogs as the base node shows
    /// them.
    /// </summary>
    class ExtendedGameDialogNode : DialogNode
    {
        public ExtendedGameDialogNode(Dialog dialog)
            : base(dialog)
        {
        }
    }
}
