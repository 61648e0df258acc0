/*
 * Holds a level as a 50 by 50 grid of cubes, a list of texture images and a start camera, and
 * saves or loads it as one binary-serialized object. Loading passes every type named in the file
 * through a binder that admits only the types a map is built from. GetWalls flattens the occupied
 * cubes into wall parts, and DeleteTexture keeps the cubes' texture indices in step with the list
 * when an image is removed.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;
using System.Collections.Generic;

namespace BraviRel
{
    /// <summary>
    /// The representation of the map. A higher class object that
    /// consists of the map walls and textures and the position
    /// of the player at start.
    /// </summary>
    [Serializable]
    public class Map
    {
        /// <summary>
        /// Extension without the leading dot.
        /// </summary>
        public const string MAP_FILENAME_EXTENSION = "dsm";

        public const float MAP_FLOOR_LEVEL = 0.0f;
        public const float DEFAULT_CAMERA_Y = 1.0f;
        public const int MAP_DEPTH_IN_CUBES = 50;
        public const int MAP_WIDTH_IN_CUBES = 50;

        private Camera startCam;
        /// <summary>
        /// Indexed [x, z]; a null cell means no cube there.
        /// </summary>
        private MapCube[,] cubes = new MapCube[MAP_WIDTH_IN_CUBES, MAP_DEPTH_IN_CUBES];
        private List<Image> mapTextures = new List<Image>();

        public Map()
        {
            startCam = Camera.CreateDefaultStartCamera();
        }

        /// <summary>
        /// Loads and returns a map instance.
        /// </summary>
        public static Map FromFile(string path)
        {
            // A missing file throws, while every other failure returns null, so callers must
            // handle both outcomes.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException();
            }

            Map ret = null;

            try
            {
                BinaryFormatter deserializer = new BinaryFormatter();
                // Set before Deserialize so each type named in the stream is checked as it is
                // read.
                deserializer.Binder = new MapBinder();
                // FileShare.None makes the open fail if another handle has the file; that failure
                // lands in the catch below and returns null.
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    ret = (Map)deserializer.Deserialize(fs);
                }

                return ret;
            }
            catch
            {
                // Also catches the SerializationException raised by MapBinder, so a file naming
                // any unlisted type loads as null.
                return null;
            }
        }

        /// <summary>
        /// Restricts map file contents to the types a map is made of.
        /// </summary>
        private sealed class MapBinder : SerializationBinder
        {
            /// <summary>
            /// Matching is by exact type, so a subclass or a differently typed generic list is
            /// rejected unless it is listed here.
            /// </summary>
            private static readonly HashSet<Type> mapTypes = new HashSet<Type>
            {
                typeof(Map), typeof(MapCube), typeof(MapCube[,]), typeof(Camera),
                typeof(Vector), typeof(Vector[]), typeof(Vector[,]), typeof(Matrix),
                typeof(Size), typeof(Image), typeof(Image[]), typeof(Bitmap),
                typeof(List<Image>), typeof(int[]), typeof(float[,])
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // The false argument makes an unresolvable name return null instead of throwing,
                // so unknown and unlisted types both reach the SerializationException below.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !mapTypes.Contains(type))
                {
                    throw new SerializationException("Unexpected type in map file: " + typeName);
                }
                return type;
            }
        }

        public void DiscardInternalTextures_GAME_ONLY()
        {
            // Drops the list's references to the images and forces a collection so their memory
            // can be reclaimed; a later Save would write the map with no textures.
            mapTextures.Clear();
            GC.Collect();
        }

        /// <summary>
        /// Saves the map.
        /// </summary>
        public bool Save(string path)
        {
            try
            {
                // FileMode.Create overwrites an existing file; any exception during the write
                // returns false.
                BinaryFormatter serializer = new BinaryFormatter();
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    serializer.Serialize(fs, this);
                    fs.Flush();
                    fs.Close();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Collects all map cubes' walls in an array.
        /// </summary>
        /// <returns>All map walls.</returns>
        public WallPart[] GetWalls()
        {
            List<WallPart> walls = new List<WallPart>();
            // Walks rows of z with x inner, so walls come out row by row, each cube's walls in
            // that cube's own face order.
            for (int z = 0; z < MAP_DEPTH_IN_CUBES; z++)
            {
                for (int x = 0; x < MAP_WIDTH_IN_CUBES; x++)
                {
                    if (cubes[x, z] != null)
                    {
                        List<WallPart> cubeWalls = cubes[x, z].GetWalls();
                        if (cubeWalls != null)
                        {
                            walls.AddRange(cubeWalls);
                        }
                    }
                }
            }

            if (walls.Count == 0)
            {
                // Returns null rather than an empty array when no cube has a face, so callers must
                // check for null.
                return null;
            }

            return walls.ToArray();
        }

        /// <summary>
        /// Cubes in this map.
        /// </summary>
        public MapCube[,] Cubes
        {
            // Returns the live array, so changes made through it alter this map.
            get { return cubes; }
        }

        public List<Image> MapTextures
        {
            get { return mapTextures; }
            set { mapTextures = value; }
        }

        public Camera StartCam
        {
            get { return startCam; }
            set { startCam = value; }
        }

        /// <summary>
        /// Deletes a texture from the texture pool.
        /// </summary>
        /// <param name="index">The index of the texture.</param>
        public void DeleteTexture(int index)
        {
            if (index < 0 || index > mapTextures.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            // RemoveAt shifts every later texture down one place, so the cubes' indices must be
            // renumbered before anything reads them.
            mapTextures.RemoveAt(index);

            for (int z = 0; z < MAP_DEPTH_IN_CUBES; z++)
            {
                for (int x = 0; x < MAP_WIDTH_IN_CUBES; x++)
                {
                    if (cubes[x, z] != null)
                    {
                        // Each cube clears faces that used the removed texture and decrements
                        // higher indices.
                        cubes[x, z].RectifyDeletedTextureIndices(index);
                    }
                }
            }
        }

        public void GetMapExtents(out int x, out int z)
        {
            // Start at -1 so an empty grid reports 0 by 0.
            int xMax = -1;
            int zMax = -1;

            for (int i = 0; i < cubes.GetLength(0); i++)
            {
                for (int j = 0; j < cubes.GetLength(1); j++)
                {
                    if (cubes[i, j] != null)
                    {
                        if (i > xMax)
                        {
                            xMax = i;
                        }
                        if (j > zMax)
                        {
                            zMax = j;
                        }
                    }
                }
            }

            // One past the largest occupied index on each axis. With cubes only at [3, 7], this
            // reports x = 4 and z = 8; empty cells below those indices don't lower the result.
            x = xMax + 1;
            z = zMax + 1;
        }
    }
}
