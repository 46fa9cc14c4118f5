/*
 * Holds four text meshes: position, gamertag, score and level.
 */
using Quasar.Meshes.Text;

namespace FiringRange.Template.Controls
{
    struct ProHighScoreEntry
    {
        public TextMesh pos;
        public TextMesh gamertag;
        public TextMesh score;
        public TextMesh level;
    }
}
