// Stand-in for OpenTK 4's OpenTK.Mathematics: the 2D vector the desktop's shader code passes around.
namespace OpenTK.Mathematics
{
    public struct Vector2
    {
        public float X;

        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}
