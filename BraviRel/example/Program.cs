/*
 * Builds a square room of ROOM_CELLS by ROOM_CELLS cubes and saves it to the path given as the
 * first argument, or to a default name with the map extension. It then reads the file back and
 * prints the room's size, wall count and texture count. Every cube is a clone of one floor-only
 * template, and cubes on the room's edge also get a wall panel on each outward side. The exit code
 * is 1 when saving fails and 0 otherwise.
 */
using System;
using System.Drawing;
using BraviRel;

namespace MakeTestMap
{
    /// <summary>
    /// Makes the game's testmap.dsm: a room of cubes with a floor on every cell and walls on its
    /// outer edges, textured with flat placeholder colours (one for the floor, one for the north
    /// and east walls, one for the south and west walls), then loads it back.
    /// </summary>
    public static class Program
    {
        private const int ROOM_CELLS = 8;
        /// <summary>
        /// TexIndex values are positions in MapTextures, so these constants must match the order of
        /// the Add calls below: 0 grey floor, 1 red north and east walls, 2 gold south and west
        /// walls.
        /// </summary>
        private const int FLOOR_TEXTURE = 0;
        private const int NORTH_EAST_TEXTURE = 1;
        private const int SOUTH_WEST_TEXTURE = 2;

        public static int Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : "testmap." + Map.MAP_FILENAME_EXTENSION;

            Map map = new Map();
            map.MapTextures.Add(FlatTexture(Color.SlateGray));
            map.MapTextures.Add(FlatTexture(Color.Firebrick));
            map.MapTextures.Add(FlatTexture(Color.Goldenrod));

            MapCube floor = new MapCube(new Vector(), MapCube.DEFAULT_CUBE_WIDTH);
            floor.TexIndex[MapCube.SIDE_FLOOR] = FLOOR_TEXTURE;

            for (int z = 0; z < ROOM_CELLS; z++)
            {
                for (int x = 0; x < ROOM_CELLS; x++)
                {
                    // Each cell gets its own copy, so setting edge panels on one cube leaves the
                    // template and the other cells untouched.
                    MapCube cube = (MapCube)floor.Clone();
                    // Cell (x, z) sits x and z cube widths from the origin; z = 0 is the south row
                    // and x = 0 the west column, so corner (0, 0) gets both a south and a west
                    // wall.
                    cube.SWBCorner = new Vector(x * MapCube.DEFAULT_CUBE_WIDTH, Map.MAP_FLOOR_LEVEL, z * MapCube.DEFAULT_CUBE_WIDTH);
                    if (z == 0)
                        cube.TexIndex[MapCube.SIDE_SOUTH] = SOUTH_WEST_TEXTURE;
                    if (z == ROOM_CELLS - 1)
                        cube.TexIndex[MapCube.SIDE_NORTH] = NORTH_EAST_TEXTURE;
                    if (x == 0)
                        cube.TexIndex[MapCube.SIDE_WEST] = SOUTH_WEST_TEXTURE;
                    if (x == ROOM_CELLS - 1)
                        cube.TexIndex[MapCube.SIDE_EAST] = NORTH_EAST_TEXTURE;
                    map.Cubes[x, z] = cube;
                }
            }

            if (!map.Save(path))
            {
                Console.Error.WriteLine("Couldn't save " + path);
                return 1;
            }

            // Read back, the extents come out 8 by 8, and with one entry per textured panel, 64
            // floors plus 32 edge walls make 96 walls.
            Map loaded = Map.FromFile(path);
            int width, depth;
            loaded.GetMapExtents(out width, out depth);
            Console.WriteLine(path + ": " + width + "x" + depth + " cubes, " + loaded.GetWalls().Length +
                " walls, " + loaded.MapTextures.Count + " textures");
            return 0;
        }

        private static Image FlatTexture(Color color)
        {
            Bitmap texture = new Bitmap(64, 64);
            using (Graphics g = Graphics.FromImage(texture))
            {
                g.Clear(color);
            }
            return texture;
        }
    }
}
