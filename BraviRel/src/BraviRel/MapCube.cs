/*
 * Models one cube of the map as six faces, each holding a texture index or PANEL_ABSENT. GetWalls
 * derives the eight corners from the bottom south-west corner and the side length, records four
 * ordered corners for every textured face, and turns each into a WallPart.
 * RectifyDeletedTextureIndices keeps the indices valid after a texture is removed from the map's
 * list, and Clone makes a deep copy so a copied cube can be edited without touching the original.
 */
using System;
using System.Collections.Generic;

namespace BraviRel
{
    /// <summary>
    /// A map cube consists of faces that may or may not have a texture.
    /// </summary>
    [Serializable]
    public class MapCube : ICloneable
    {
        /// <summary>
        /// Marks a face with no panel; real texture indices are 0 or above.
        /// </summary>
        public const int PANEL_ABSENT = -1;

        /// <summary>
        /// Face indices used both for TexIndex and for the first dimension of points.
        /// </summary>
        public const int SIDE_FLOOR = 0;
        public const int SIDE_CEILING = 1;
        public const int SIDE_NORTH = 2;
        public const int SIDE_EAST = 3;
        public const int SIDE_SOUTH = 4;
        public const int SIDE_WEST = 5;

        public const float DEFAULT_CUBE_WIDTH = 2.0f;

        private float sideLength;

        /// <summary>
        /// TexIndex represents a texture index.
        /// TexIndex[0] = floor
        /// TexIndex[1] = ceiling
        /// TexIndex[2] = north
        /// TexIndex[3] = east
        /// TexIndex[4] = south
        /// TexIndex[5] = west
        /// </summary>
        public int[] TexIndex = { PANEL_ABSENT, PANEL_ABSENT, PANEL_ABSENT, PANEL_ABSENT, PANEL_ABSENT, PANEL_ABSENT };
        private Vector swbCorner;
        /// <summary>
        /// Corner cache written by GetWalls, [face, corner]; entries stay null for faces without a
        /// texture.
        /// </summary>
        private Vector[,] points;

        public MapCube(Vector SWBCorner, float lengthOnASide)
        {
            swbCorner = SWBCorner;
            sideLength = lengthOnASide;
        }

        /// <summary>
        /// Returns null for a face that GetWalls did not fill.
        /// </summary>
        private Vector GetVector(int sideNum, int corner)
        {
            return points[sideNum, corner];
        }

        /// <summary>
        /// Generates the cube walls into world space.
        /// </summary>
        /// <returns>A list of the cube's wall parts, or null if it has none</returns>
        public List<WallPart> GetWalls()
        {
            // Unit steps along X, Y and Z scaled to the cube's size.
            Vector iHat = new Vector(sideLength, 0, 0);
            Vector jHat = new Vector(0, sideLength, 0);
            Vector kHat = new Vector(0, 0, sideLength);

            // With the corner at (0,0,0) and side 2: btl (0,2,0), bbl (0,2,2), bbr (0,0,2), bbl2
            // (0,0,0), and the shifted set ttr (2,2,0), tbr (2,2,2), tbl (2,0,2), tbl2 (2,0,0).
            Vector btl = swbCorner + jHat;
            Vector bbl = btl + kHat;
            Vector bbr = swbCorner + kHat;
            Vector bbl2 = swbCorner;
            Vector ttr = btl + iHat;
            Vector tbr = bbl + iHat;
            Vector tbl = bbr + iHat;
            Vector tbl2 = bbl2 + iHat;

            // Rebuilt on every call so edits to TexIndex or the corner since the last call are
            // reflected.
            points = new Vector[6, 4];
            // Each face lists its corners in the order WallPart takes them, top left, top right,
            // bottom right, bottom left, which its texture mapping depends on. Relative to the
            // corner, the floor lies at y = 0, the ceiling at y = side, north at z = side, south
            // at z = 0, east at x = side and west at x = 0.
            if (TexIndex[SIDE_FLOOR] > PANEL_ABSENT)
            {
                points[SIDE_FLOOR, 0] = bbl2;
                points[SIDE_FLOOR, 1] = bbr;
                points[SIDE_FLOOR, 2] = tbl;
                points[SIDE_FLOOR, 3] = tbl2;
            }
            if (TexIndex[SIDE_CEILING] > PANEL_ABSENT)
            {
                points[SIDE_CEILING, 0] = ttr;
                points[SIDE_CEILING, 1] = tbr;
                points[SIDE_CEILING, 2] = bbl;
                points[SIDE_CEILING, 3] = btl;
            }
            if (TexIndex[SIDE_NORTH] > PANEL_ABSENT)
            {
                points[SIDE_NORTH, 0] = bbl;
                points[SIDE_NORTH, 1] = tbr;
                points[SIDE_NORTH, 2] = tbl;
                points[SIDE_NORTH, 3] = bbr;
            }
            if (TexIndex[SIDE_EAST] > PANEL_ABSENT)
            {
                points[SIDE_EAST, 0] = tbr;
                points[SIDE_EAST, 1] = ttr;
                points[SIDE_EAST, 2] = tbl2;
                points[SIDE_EAST, 3] = tbl;
            }
            if (TexIndex[SIDE_SOUTH] > PANEL_ABSENT)
            {
                points[SIDE_SOUTH, 0] = ttr;
                points[SIDE_SOUTH, 1] = btl;
                points[SIDE_SOUTH, 2] = bbl2;
                points[SIDE_SOUTH, 3] = tbl2;
            }
            if (TexIndex[SIDE_WEST] > PANEL_ABSENT)
            {
                points[SIDE_WEST, 0] = btl;
                points[SIDE_WEST, 1] = bbl;
                points[SIDE_WEST, 2] = bbr;
                points[SIDE_WEST, 3] = bbl2;
            }

            List<WallPart> wallParts = new List<WallPart>();

            for (int i = 0; i < TexIndex.Length; i++)
            {
                // Indices must be -1 or 0 and above: any other negative value passes this test but
                // left the face's corners null above, and the WallPart constructor then fails on
                // them.
                if (TexIndex[i] != PANEL_ABSENT)
                {
                    wallParts.Add(new WallPart(GetVector(i, 0), GetVector(i, 1), GetVector(i, 2), GetVector(i, 3), TexIndex[i]));
                }
            }

            if (wallParts.Count == 0)
            {
                // Null instead of an empty list; Map.GetWalls skips it.
                return null;
            }

            return wallParts;
        }

        /// <summary>
        /// The cube's bottom south west corner.
        /// </summary>
        public Vector SWBCorner
        {
            get { return swbCorner; }
            set { swbCorner = value; }
        }

        /// <summary>
        /// For faces {0, 2, 3, -1, -1, -1} and deletedIndex 2, the result is {0, -1, 2, -1, -1,
        /// -1}. Absent faces stay absent because -1 is never above a deleted index of 0 or more.
        /// </summary>
        public void RectifyDeletedTextureIndices(int deletedIndex)
        {
            for (int i = 0; i < TexIndex.Length; i++)
            {
                if (TexIndex[i] == deletedIndex)
                {
                    TexIndex[i] = PANEL_ABSENT;
                }
                else if (TexIndex[i] > deletedIndex)
                {
                    TexIndex[i]--;
                }
            }
        }

        public object Clone()
        {
            MapCube clone = new MapCube(CopyVector(swbCorner), sideLength);

            // A fresh array, so changing the clone's faces leaves the original's unchanged.
            clone.TexIndex = TexIndex == null ? null : (int[])TexIndex.Clone();

            // Copies the corner cache entry by entry; faces never filled stay null in the clone.
            if (points != null)
            {
                clone.points = new Vector[points.GetLength(0), points.GetLength(1)];
                for (int i = 0; i < points.GetLength(0); i++)
                {
                    for (int j = 0; j < points.GetLength(1); j++)
                    {
                        clone.points[i, j] = CopyVector(points[i, j]);
                    }
                }
            }

            return clone;
        }

        private static Vector CopyVector(Vector source)
        {
            // ReferenceEquals skips the overloaded Vector equality operator.
            if (ReferenceEquals(source, null))
            {
                return null;
            }

            Vector copy = new Vector(source.X, source.Y, source.Z);
            // The three-argument constructor sets W to 1, so W is copied separately.
            copy.W = source.W;
            return copy;
        }
    }
}
