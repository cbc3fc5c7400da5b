// Stand-in for 2D Toolkit's tk2dRuntime.TileMap.Layer: the game only imports the namespace, so the layer holds nothing.
namespace tk2dRuntime.TileMap
{
    public class Layer
    {
    }
}
