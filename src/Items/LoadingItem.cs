using Quasar;
using Quasar.Language;
using Quasar.Meshes.Text;
using FiringRange.Template;

namespace FiringRange.Items
{
    /// <summary>
    /// What the loading scene shows while the next stage loads.
    /// </summary>
    class LoadingItem : RenderItem
    {
        public LoadingItem()
        {
            TextMesh text = new TextMesh(ExtendedGameTemplate.MenuFont, new TextDrawProperties(HorizontalAlignment.Center), 20, true);
            text.Text = LanguageExtender.Translate("LOADING");
            addMesh(text);
        }
    }
}
