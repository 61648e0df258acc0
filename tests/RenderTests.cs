/*
 * Checks TexEng drawing into a bitmap: textured triangles with fog and far grey fills, wireframe
 * outlines, texture loading, aligned plain images, the two distance sorts, and Culling.DrawMap's
 * near-over-far order. Each test reads back pixels of the presented bitmap, so Present comes after
 * the drawing calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using BraviRel;
using Xunit;

public class RenderTests
{
    /// <summary>
    /// R = 200 makes half-strength fog give a clear 100.
    /// </summary>
    private static readonly Color Red = Color.FromArgb(200, 0, 0);

    private static Bitmap Flat(Color color, int width, int height)
    {
        Bitmap image = new Bitmap(width, height);
        using (Graphics g = Graphics.FromImage(image))
        {
            g.Clear(color);
        }
        return image;
    }

    // An engine that presents to a 100x100 bitmap, with 4 fog levels and grey fills from 0.8 on.
    private static TexEng Engine(out Bitmap screen)
    {
        screen = new Bitmap(100, 100);
        return new TexEng(screen.Size, PixelFormat.Format32bppPArgb, Graphics.FromImage(screen), 4, 0.8f);
    }

    [Fact]
    public void TexturedTrianglesAreSplitFoggedAndGreyedFar()
    {
        Bitmap screen;
        TexEng eng = Engine(out screen);
        eng.RenderMode = TexEng.SceneRenderingMode.Textured;
        Assert.True(eng.LoadTextures(new List<Image> { Flat(Red, 32, 32) }));
        eng.Clear(Color.Black);
        // Each ScreenTriangle gets three corners, a value that sets how far it is fogged, texture
        // index 0 and an upper or lower flag; each tested triangle fills one quarter of the
        // screen.
        eng.DrawPrimitives(new Primitive[] {
            new ScreenTriangle(new Point(0, 0), new Point(40, 0), new Point(0, 40), 0, 0, true),
            new ScreenTriangle(new Point(50, 0), new Point(90, 0), new Point(50, 40), 0.5f, 0, true),
            new ScreenTriangle(new Point(90, 90), new Point(90, 50), new Point(50, 90), 0.5f, 0, false),
            new ScreenTriangle(new Point(0, 50), new Point(40, 50), new Point(0, 90), 0.9f, 0, true),
            // Wound the wrong way for an upper triangle: skipped.
            new ScreenTriangle(new Point(40, 90), new Point(40, 50), new Point(0, 90), 0, 0, true) });
        eng.Present();

        // A value of 0 draws the texture at full strength.
        Assert.Equal(Red.ToArgb(), screen.GetPixel(5, 5).ToArgb());
        // The upper half leaves the lower right corner to the lower half.
        Assert.Equal(Color.Black.ToArgb(), screen.GetPixel(35, 35).ToArgb());
        // At 0.5 the red is halved to about 100, for upper and lower triangles alike.
        Assert.InRange(screen.GetPixel(55, 5).R, 95, 105);
        Assert.InRange(screen.GetPixel(85, 85).R, 95, 105);
        // At 0.9, past the 0.8 threshold, the triangle is filled with flat dark grey (25, 25, 25)
        // instead of the texture.
        Assert.Equal(Color.FromArgb(25, 25, 25).ToArgb(), screen.GetPixel(5, 55).ToArgb());
        // The wrongly wound triangle leaves its quarter black.
        Assert.Equal(Color.Black.ToArgb(), screen.GetPixel(35, 85).ToArgb());
        eng.Dispose();
    }

    [Fact]
    public void WireframeOutlinesEveryTriangle()
    {
        Bitmap screen;
        TexEng eng = Engine(out screen);
        eng.FullClear(Color.Blue);
        // FullClear reaches the screen bitmap at once, without Present.
        Assert.Equal(Color.Blue.ToArgb(), screen.GetPixel(50, 50).ToArgb());
        // RenderMode is left unset here, and the triangle is only outlined in dark green: a point
        // on its right edge is green, while one inside stays blue.
        eng.DrawPrimitives(new Primitive[] {
            new ScreenTriangle(new Point(90, 90), new Point(90, 10), new Point(10, 90), 0.9f, 0, true) });
        eng.Present();
        Assert.Equal(Color.DarkGreen.ToArgb(), screen.GetPixel(90, 50).ToArgb());
        Assert.Equal(Color.Blue.ToArgb(), screen.GetPixel(80, 80).ToArgb());
    }

    [Fact]
    public void LoadTexturesNeedsImages()
    {
        Bitmap screen;
        // LoadTextures reports false for an empty list and for a disposed image.
        Assert.False(Engine(out screen).LoadTextures(new List<Image>()));
        Image disposed = Flat(Red, 8, 8);
        disposed.Dispose();
        Assert.False(Engine(out screen).LoadTextures(new List<Image> { disposed }));
        // More textures than the engine's 4 fog levels still dispose.
        TexEng eng = Engine(out screen);
        Assert.True(eng.LoadTextures(new List<Image> { Flat(Red, 8, 8), Flat(Red, 8, 8), Flat(Red, 8, 8), Flat(Red, 8, 8), Flat(Red, 8, 8) }));
        eng.Dispose();
    }

    [Theory]
    [InlineData(TexEng.PlainImageAlignment.TopLeft, 0, 0)]
    [InlineData(TexEng.PlainImageAlignment.TopCenter, 40, 0)]
    [InlineData(TexEng.PlainImageAlignment.TopRight, 80, 0)]
    [InlineData(TexEng.PlainImageAlignment.MiddleLeft, 0, 45)]
    [InlineData(TexEng.PlainImageAlignment.MiddleCenter, 40, 45)]
    [InlineData(TexEng.PlainImageAlignment.MiddleRight, 80, 45)]
    [InlineData(TexEng.PlainImageAlignment.BottomLeft, 0, 90)]
    [InlineData(TexEng.PlainImageAlignment.BottomCentre, 40, 90)]
    [InlineData(TexEng.PlainImageAlignment.BottomRight, 80, 90)]
    public void PlainImageIsAligned(TexEng.PlainImageAlignment align, int x, int y)
    {
        Bitmap screen;
        TexEng eng = Engine(out screen);
        eng.Clear(Color.Black);
        // For a 20x10 image on the 100x100 screen, centring puts it (100 - 20) / 2 = 40 across and
        // (100 - 10) / 2 = 45 down; right or bottom alignment puts it at 80 or 90.
        eng.DrawPlainImage(Flat(Red, 20, 10), align);
        eng.Present();
        int reds = 0;
        for (int i = 0; i < 100; i++)
            for (int j = 0; j < 100; j++)
                if (screen.GetPixel(i, j).ToArgb() == Red.ToArgb())
                    reds++;
        // Exactly 200 red pixels means the image is drawn once and unscaled, with its corners at
        // (x, y) and (x + 19, y + 9).
        Assert.Equal(200, reds);
        Assert.Equal(Red.ToArgb(), screen.GetPixel(x, y).ToArgb());
        Assert.Equal(Red.ToArgb(), screen.GetPixel(x + 19, y + 9).ToArgb());
    }

    [Fact]
    public void SortsPutTheNearestFirst()
    {
        foreach (bool shell in new[] { true, false })
        {
            // SphereDistance is the only field set, and both sorts must order the walls by
            // ascending distance, nearest first.
            Primitive[] walls = Array.ConvertAll(new float[] { 5, 1, 4, 2, 9, 3, 0, 7 }, 
                d => (Primitive)new WallPart { SphereDistance = d });
            if (shell)
                Sort.ShellSort(ref walls);
            else
                Sort.InsertSort(ref walls);
            Assert.Equal(new float[] { 0, 1, 2, 3, 4, 5, 7, 9 }, Array.ConvertAll(walls, w => w.SphereDistance));
        }
    }

    [Fact]
    public void DrawMapPaintsNearWallsOverFarOnes()
    {
        Bitmap screen = new Bitmap(800, 600);
        Camera cam = Camera.CreateDefaultStartCamera();
        TexEng eng = new TexEng(cam.ScreenSize, PixelFormat.Format32bppPArgb, Graphics.FromImage(screen), 4, 0.8f);
        eng.RenderMode = TexEng.SceneRenderingMode.Textured;
        Assert.True(eng.LoadTextures(new List<Image> { Flat(Red, 16, 16), Flat(Color.Blue, 16, 16) }));
        Primitive.Cam = cam;
        Primitive.Renderer = eng;
        // The north faces of two cubes one behind the other, the near one listed last.
        MapCube near = new MapCube(new Vector(0, 0, 0), MapCube.DEFAULT_CUBE_WIDTH);
        MapCube far = new MapCube(new Vector(0, 0, 4), MapCube.DEFAULT_CUBE_WIDTH);
        near.TexIndex[MapCube.SIDE_NORTH] = 0;
        far.TexIndex[MapCube.SIDE_NORTH] = 1;
        // The camera starts at (1, 1, -2) looking along +z, so the cube at z = 0 is nearer; its
        // red face must win at the screen centre even though it is listed after the blue far face.
        Primitive[] walls = { far.GetWalls()[0], near.GetWalls()[0] };
        // InitAbstractMap takes the camera, the walls and the map's extents in cubes, and must run
        // before DrawMap.
        Culling.InitAbstractMap(cam, walls, 1, 3);
        Culling.DrawMap();
        eng.Present();
        Assert.Equal(Red.ToArgb(), screen.GetPixel(400, 300).ToArgb());
    }
}
