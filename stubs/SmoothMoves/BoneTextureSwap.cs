// Stand-in record of a SmoothMoves BoneAnimation.SwapBoneTexture call: which bone shows which atlas texture instead of its own.
namespace SmoothMoves
{
    public class BoneTextureSwap
    {
        public string boneName;
        public string originalAtlasName;
        public string originalTextureName;
        public string newAtlasName;
    }
}
