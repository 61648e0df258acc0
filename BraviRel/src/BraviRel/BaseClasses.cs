/*
 * Defines the drawable base type shared by walls and screen triangles. Each primitive carries a
 * distance used for depth sorting and offers draw, transform and distance steps, and all
 * primitives reach the renderer and camera through two static fields that must be set before any
 * Draw or WorldToScreen call. ScreenTriangle is the 2D end of the pipeline: it holds no world
 * data, so its transform and distance steps do nothing and Draw hands it straight to the renderer.
 */
using System.Drawing;

namespace BraviRel
{
    public abstract class Primitive
    {
        public static TexEng Renderer;
        public static Camera Cam;

        /// <summary>
        /// Set by CalculateDistance and read by the sorts in Sort; a larger value means farther
        /// from the camera.
        /// </summary>
        public float SphereDistance;

        public abstract void Draw();
        public abstract void WorldToScreen();
        public abstract void CalculateDistance(Vector camCenterPos);
    }

    public class ScreenTriangle : Primitive
    {
        public Point A;
        public Point B;
        public Point C;
        public float Distance;
        public int TextureNum;
        public bool IsUpper;

        public bool IsClockwise;

        public ScreenTriangle(Point a, Point b, Point c, float distance, int texIndex, bool isUpper)
        {
            A = a;
            B = b;
            C = c;
            Distance = distance;
            TextureNum = texIndex;
            IsUpper = isUpper;

            int bminusax = B.X - A.X;
            int cminusax = C.X - A.X;
            int bminusay = B.Y - A.Y;
            int cminusay = C.Y - A.Y;

            // Sign of the 2D cross product of AB and AC. For A(0,0), B(10,0), C(0,10): 10*10 = 100
            // > 0*0, so true; with screen Y growing downward that turn appears clockwise.
            // Collinear points give false.
            IsClockwise = bminusax * cminusay > cminusax * bminusay;
        }

        public override void Draw()
        {
            Renderer.DrawPrimitive(this);
        }

        public override void WorldToScreen() { }
        public override void CalculateDistance(Vector camCenterPos) { }
    }
}
