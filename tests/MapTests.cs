/*
 * Checks saving and loading maps, refusing files that are not maps, texture and extent editing,
 * and cube wall building and cloning. Most tests use a fixed map of two cubes and two textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using BraviRel;
using Xunit;

public class MapTests
{
    // Two textures; cube (0,0) has a floor of texture 0 and a north wall of texture 1, cube (1,2)
    // a floor of texture 1.
    private static Map TwoCubeMap()
    {
        Map map = new Map();
        map.MapTextures.Add(new Bitmap(8, 8));
        map.MapTextures.Add(new Bitmap(16, 16));
        map.Cubes[0, 0] = new MapCube(new Vector(0, 0, 0), MapCube.DEFAULT_CUBE_WIDTH);
        map.Cubes[0, 0].TexIndex[MapCube.SIDE_FLOOR] = 0;
        map.Cubes[0, 0].TexIndex[MapCube.SIDE_NORTH] = 1;
        // The cube's corner lies two units per grid step from the origin.
        map.Cubes[1, 2] = new MapCube(new Vector(2, 0, 4), MapCube.DEFAULT_CUBE_WIDTH);
        map.Cubes[1, 2].TexIndex[MapCube.SIDE_FLOOR] = 1;
        return map;
    }

    [Fact]
    public void SavedMapLoadsBack()
    {
        string path = Path.GetTempFileName();
        Assert.True(TwoCubeMap().Save(path));
        Map loaded = Map.FromFile(path);
        Assert.Equal(16, loaded.MapTextures[1].Width);
        Assert.Equal(1, loaded.Cubes[1, 2].TexIndex[MapCube.SIDE_FLOOR]);
        // GetWalls gives one entry per textured panel: two floors and one north wall make 3.
        Assert.Equal(3, loaded.GetWalls().Length);
        Assert.True(loaded.StartCam.Position == new Vector(1, 1, -2));
        File.Delete(path);
    }

    [Fact]
    public void FromFileRefusesWhatIsNotAMap()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "not a map");
        Assert.Null(Map.FromFile(path));
        // The failed load has let go of the file.
        Assert.True(TwoCubeMap().Save(path));
        Assert.NotNull(Map.FromFile(path));

        using (FileStream fs = File.Create(path))
        {
            // A well-formed serialised object that is not a Map also gives null, but a missing
            // file throws instead.
            new BinaryFormatter().Serialize(fs, new ArrayList());
        }
        Assert.Null(Map.FromFile(path));
        File.Delete(path);
        Assert.Throws<FileNotFoundException>(() => Map.FromFile(path));
    }

    [Fact]
    public void MapEditing()
    {
        Map map = TwoCubeMap();
        int x, z;
        map.GetMapExtents(out x, out z);
        // Extents are the highest used indices plus one, so a cube at (1, 2) gives 2 by 3; an
        // empty map gives 0 by 0, and null rather than an empty array for its walls.
        Assert.Equal(new Point(2, 3), new Point(x, z));
        new Map().GetMapExtents(out x, out z);
        Assert.Equal(new Point(0, 0), new Point(x, z));
        Assert.Null(new Map().GetWalls());

        // Deleting texture 0 removes it from the list, sets panels that used it to PANEL_ABSENT
        // and moves higher indices down one. The north wall and the other floor therefore go from
        // 1 to 0, and the wall count drops to 2.
        map.DeleteTexture(0);
        Assert.Equal(16, map.MapTextures[0].Width);
        Assert.Equal(MapCube.PANEL_ABSENT, map.Cubes[0, 0].TexIndex[MapCube.SIDE_FLOOR]);
        Assert.Equal(0, map.Cubes[0, 0].TexIndex[MapCube.SIDE_NORTH]);
        Assert.Equal(0, map.Cubes[1, 2].TexIndex[MapCube.SIDE_FLOOR]);
        Assert.Equal(2, map.GetWalls().Length);
        Assert.Throws<ArgumentOutOfRangeException>(() => map.DeleteTexture(-1));

        map.DiscardInternalTextures_GAME_ONLY();
        Assert.Empty(map.MapTextures);
    }

    [Fact]
    public void CubeWallsAndClone()
    {
        MapCube cube = new MapCube(new Vector(2, 0, 4), 2);
        Assert.Null(cube.GetWalls());
        cube.TexIndex[MapCube.SIDE_FLOOR] = 3;
        cube.TexIndex[MapCube.SIDE_EAST] = 5;
        // Panels come out floor first, then east; the floor lies at the corner's y, 0, and the
        // east wall at the corner's x plus the width, 2 + 2 = 4.
        List<WallPart> walls = cube.GetWalls();
        Assert.Equal(2, walls.Count);
        Assert.Equal(3, walls[0].TextureNum);
        Assert.All(walls[0].WPoints, p => Assert.Equal(0, p.Y));
        Assert.Equal(5, walls[1].TextureNum);
        Assert.All(walls[1].WPoints, p => Assert.Equal(4, p.X));

        // Clone copies TexIndex and SWBCorner, so changing the clone leaves the original alone.
        MapCube clone = (MapCube)cube.Clone();
        clone.TexIndex[MapCube.SIDE_FLOOR] = MapCube.PANEL_ABSENT;
        clone.SWBCorner.X = 10;
        Assert.Equal(3, cube.TexIndex[MapCube.SIDE_FLOOR]);
        Assert.Equal(2, cube.SWBCorner.X);
        Assert.Single(clone.GetWalls());
    }
}
