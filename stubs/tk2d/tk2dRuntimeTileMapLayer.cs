// Stand-in for 2D Toolkit's tk2dRuntime.TileMap.Layer: a grid of tile ids (-1: empty); no drawing.
namespace tk2dRuntime.TileMap
{
    public class Layer
    {
        public readonly int width;
        public readonly int height;
        protected int[] tiles;

        public Layer(int width, int height)
        {
            this.width = width;
            this.height = height;
            tiles = new int[width * height];
            for (int i = 0; i < tiles.Length; i++) { tiles[i] = -1; }
        }

        public int GetTile(int x, int y)
        {
            return x >= 0 && y >= 0 && x < width && y < height ? tiles[y * width + x] : -1;
        }

        public void SetTile(int x, int y, int tile)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) { tiles[y * width + x] = tile; }
        }

        public void ClearTile(int x, int y)
        {
            SetTile(x, y, -1);
        }
    }
}
