// Stands in for the repository SDK's size (Obnevio.RepositoryAccess.Common.LfSize).
namespace Obnevio.RepositoryAccess.Common
{
    public struct LfSize
    {
        public LfSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }
        public int Height { get; set; }
    }
}
