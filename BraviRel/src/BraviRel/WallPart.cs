using System.Linq;
using System.Drawing;

namespace BraviRel
{
    /// <summary>
    /// Defines a face as a shape with 4 vertices.
    /// </summary>
    public class WallPart : Primitive
    {
        private Vector[] wPoints;
        private Vector[] sPoints;
        public float Distance;
        public int TextureNum;

        public Vector Position;

        public WallPart()
        {
            wPoints = new Vector[4];
            sPoints = new Vector[4];
            Distance = 0;
            TextureNum = 0;
        }

        /// <summary>
        /// Initializes a wallpart. Vertices should be given in
        /// clockwise order starting from top left in order to
        /// assign correctly mapped texture coordinates.
        /// </summary>
        public WallPart(Vector TL, Vector TR, Vector BR, Vector BL, int texture)
        {
            wPoints = new Vector[4];
            wPoints[0] = new Vector(TL.X, TL.Y, TL.Z);
            wPoints[1] = new Vector(TR.X, TR.Y, TR.Z);
            wPoints[2] = new Vector(BR.X, BR.Y, BR.Z);
            wPoints[3] = new Vector(BL.X, BL.Y, BL.Z);

            sPoints = new Vector[4];

            sPoints[0] = new Vector();
            sPoints[1] = new Vector();
            sPoints[2] = new Vector();
            sPoints[3] = new Vector();

            Distance = 0;
            TextureNum = texture;

            float xm = (wPoints[0].X + wPoints[1].X + wPoints[2].X + wPoints[3].X) / 4;
            float zm = (wPoints[0].Z + wPoints[1].Z + wPoints[2].Z + wPoints[3].Z) / 4;

            // The centre uses the averaged X and Z with a fixed height of 1.5; the distance sort
            // goes by this point.
            Position = new Vector(xm, 1.5f, zm);
        }

        /// <summary>
        /// Top left vertex in world space.
        /// </summary>
        public Vector WTL
        {
            get { return wPoints[0]; }
        }

        /// <summary>
        /// Top right vertex in world space.
        /// </summary>
        public Vector WTR
        {
            get { return wPoints[1]; }
        }

        /// <summary>
        /// Bottom right vertex in world space.
        /// </summary>
        public Vector WBR
        {
            get { return wPoints[2]; }
        }

        /// <summary>
        /// Bottom left vertex in world space.
        /// </summary>
        public Vector WBL
        {
            get { return wPoints[3]; }
        }

        /// <summary>
        /// Top left vertex in screen space.
        /// </summary>
        public Vector STL
        {
            get { return sPoints[0]; }
        }

        /// <summary>
        /// Top right vertex in screen space.
        /// </summary>
        public Vector STR
        {
            get { return sPoints[1]; }
        }

        /// <summary>
        /// Bottom right vertex in screen space.
        /// </summary>
        public Vector SBR
        {
            get { return sPoints[2]; }
        }

        /// <summary>
        /// Bottom left vertex in screen space.
        /// </summary>
        public Vector SBL
        {
            get { return sPoints[3]; }
        }

        /// <summary>
        /// The vertices of the shape in world space.
        /// </summary>
        public Vector[] WPoints
        {
            get { return wPoints; }
        }

        /// <summary>
        /// The vertices of the shape in screen space.
        /// </summary>
        public Vector[] SPoints
        {
            get { return sPoints; }
        }

        #region Position functions

        public override void WorldToScreen()
        {
            // Each point is taken from world to view by the camera matrix and then to screen;
            // Cam.Update has to have run this frame.
            Matrix MV = Cam.WorldView;

            sPoints[0] = Cam.ViewScreen(MV * wPoints[0]);
            sPoints[1] = Cam.ViewScreen(MV * wPoints[1]);
            sPoints[2] = Cam.ViewScreen(MV * wPoints[2]);
            sPoints[3] = Cam.ViewScreen(MV * wPoints[3]);
        }

        #endregion

        /// <summary>
        /// The quad is split along the TR-BL diagonal into an upper triangle (TL) and a lower one
        /// (BR).
        /// </summary>
        public override void Draw()
        {
            Point TR = sPoints[1].To2DPointFromXY();
            Point BL = sPoints[3].To2DPointFromXY();

            new ScreenTriangle(sPoints[0].To2DPointFromXY(), TR, BL, Distance, TextureNum, true).Draw();
            new ScreenTriangle(sPoints[2].To2DPointFromXY(), TR, BL, Distance, TextureNum, false).Draw();
        }

        public override void CalculateDistance(Vector camCenterPos)
        {
            // The caller passes the camera position, not Center, to be measured against.
            SphereDistance = (Position - camCenterPos).Magnitude();
        }
    }
}
