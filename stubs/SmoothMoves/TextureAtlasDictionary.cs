// Stand-in for SmoothMoves' TextureAtlasDictionary: the atlases a bone animation may use, as parallel key and atlas lists.
using System.Collections.Generic;

namespace SmoothMoves
{
    public class TextureAtlasDictionary
    {
        public List<string> keys = new List<string>();
        public List<TextureAtlas> data = new List<TextureAtlas>();
    }
}
