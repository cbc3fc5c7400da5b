// Stand-in for SmoothMoves' BoneAnimationData: only the texture atlas dictionary of an animation.
namespace SmoothMoves
{
    public class BoneAnimationData
    {
        public TextureAtlasDictionary textureAtlasDictionary = new TextureAtlasDictionary();
    }
}
