/*
 * Builds and draws the wall scene for a first-person camera. InitAbstractMap must run first: it
 * stores the walls and camera and precomputes a grid of cells spaced two world units apart, each
 * listing the walls with a corner inside the camera's sphere radius of that cell's point. DrawMap
 * then refreshes the camera, orders the stored walls by distance and draws them from far to near.
 * All state is static, so one map and one camera are active at a time.
 */
using System.Collections;

namespace BraviRel
{
    public static class Culling
    {
        private static Primitive[,][] abstractMap;
        private static int mapWidth, mapHeight;
        private static int extraWidth, extraHeight;

        private static Camera fpsCamera;

        private static Primitive[] map;
        private static Primitive[] toDraw;

        public static void InitAbstractMap(Camera camera, Primitive[] walls, int width, int depth)
        {
            map = walls;
            fpsCamera = camera;

            // Rounds the border up to an even cell count. For SphereRadius 12.3: 12 + 1 = 13 is
            // odd, so the border is 12 + 2 = 14 cells.
            if (((int)fpsCamera.SphereRadius + 1) % 2 == 0)
            {
                extraWidth = (int)fpsCamera.SphereRadius + 1;
                extraHeight = (int)fpsCamera.SphereRadius + 1;
            }
            else
            {
                extraWidth = (int)fpsCamera.SphereRadius + 2;
                extraHeight = (int)fpsCamera.SphereRadius + 2;
            }

            mapWidth = width + extraWidth;
            mapHeight = depth + extraHeight;

            abstractMap = new Primitive[mapWidth, mapHeight][];

            for (int z = 0; z < mapHeight; z++)
            {
                for (int x = 0; x < mapWidth; x++)
                {
                    ArrayList tempWalls = new ArrayList();
                    // Cell point in world space, two units per cell, shifted so the border lies at
                    // negative coordinates. With a border of 14, x = 0 gives -13 and x = 7 gives
                    // 1.
                    Vector tempPos = new Vector(x * 2 - (extraWidth - 1), 1, z * 2 - (extraHeight - 1));

                    foreach (Primitive item in walls)
                    {
                        // Every wall passed in must be a WallPart, or this cast throws
                        // InvalidCastException.
                        WallPart wall = (WallPart)item;

                        if (InsideSphere(wall.WPoints, tempPos))
                        {
                            tempWalls.Add(wall);
                        }
                    }

                    Primitive[] cellWalls = new Primitive[tempWalls.Count];
                    for (int j = 0; j < tempWalls.Count; j++)
                    {
                        cellWalls[j] = (Primitive)tempWalls[j];
                    }

                    abstractMap[x, z] = cellWalls;

                    tempWalls.Clear();
                }
            }
        }

        public static void DrawMap()
        {
            // Runs first so the camera's center, strafe and world-view matrix match its current
            // position before distances and screen points are computed.
            fpsCamera.Update();

            // Same array object as map, so the in-place sort below reorders what this loop reads.
            toDraw = map;
            SortPrimitives(ref toDraw);

            // Ascending order puts the nearest wall at index 0, so walking backwards paints far
            // walls first and lets nearer ones cover them.
            for (int i = toDraw.Length - 1; i >= 0; i--)
            {
                toDraw[i].WorldToScreen();
                toDraw[i].Draw();
            }
        }

        private static Primitive[] FindMapPart()
        {
            // World X of 4 with a border of 14 gives column 2 + 7 = 9. A center outside the grid
            // yields an index outside the array, which throws.
            return abstractMap[(int)(fpsCamera.Center.X / 2) + extraWidth / 2, (int)(fpsCamera.Center.Z / 2) + extraHeight / 2];
        }

        private static void SortPrimitives(ref Primitive[] wallArray)
        {
            for (int i = 0; i < map.Length; i++)
            {
                // Distances must all be refreshed before sorting, since the sort compares
                // SphereDistance values only.
                map[i].CalculateDistance(fpsCamera.Position);
            }

            Sort.InsertSort(ref map);
        }

        #region Culling functions

        /// <summary>
        /// A wall counts only if one of its four corners lies strictly within the radius; a wall
        /// crossing the sphere with all corners outside is not included.
        /// </summary>
        private static bool InsideSphere(Vector[] vPoints, Vector center)
        {
            Vector W1;
            Vector W2;
            Vector W3;
            Vector W4;

            W1 = center - vPoints[0];
            if (W1.Magnitude() < fpsCamera.SphereRadius)
            {
                return true;
            }
            W2 = center - vPoints[1];
            if (W2.Magnitude() < fpsCamera.SphereRadius)
            {
                return true;
            }
            W3 = center - vPoints[2];
            if (W3.Magnitude() < fpsCamera.SphereRadius)
            {
                return true;
            }
            W4 = center - vPoints[3];
            if (W4.Magnitude() < fpsCamera.SphereRadius)
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
