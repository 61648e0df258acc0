/*
 * Runs the game's parts together: the shipped map drawn through the textured engine and culling,
 * key messages through KeyTester, and the experiment form's quad blit. Colours samples a picture
 * on a 4-pixel grid in a fixed order, so its list gives both the set of colours shown and a way to
 * tell two frames apart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BraviRel;
using DoomSharp;
using Xunit;

public class GameTests
{
    private static List<int> Colours(Bitmap image)
    {
        List<int> colours = new List<int>();
        for (int x = 0; x < image.Width; x += 4)
            for (int y = 0; y < image.Height; y += 4)
                colours.Add(image.GetPixel(x, y).ToArgb());
        return colours;
    }

    // The joins that Form1_Load and GameLoop make, over the shipped map.
    [Fact]
    public void GameDrawsTheShippedMapFromEachView()
    {
        Map map = Map.FromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testmap.dsm"));
        int mapWidthX, mapDepthZ;
        map.GetMapExtents(out mapWidthX, out mapDepthZ);
        Camera cam = map.StartCam;
        Bitmap screen = new Bitmap(cam.ScreenSize.Width, cam.ScreenSize.Height);
        // The engine gets 100 fog levels and grey fills from 0.8 on.
        TexEng device = new TexEng(cam.ScreenSize, PixelFormat.Format32bppPArgb, Graphics.FromImage(screen), 100, 0.8f);
        device.FullClear(Color.Black);
        device.RenderMode = TexEng.SceneRenderingMode.Textured;
        // Cam and Renderer are static and shared by every Primitive, so they are set before walls
        // are fetched or drawn.
        Primitive.Cam = cam;
        Primitive.Renderer = device;
        Primitive[] walls = map.GetWalls();
        Assert.True(device.LoadTextures(map.MapTextures));
        HashSet<int> textureColours = new HashSet<int>();
        // Each map texture is taken to be one flat colour, read from its corner pixel.
        foreach (Image texture in map.MapTextures)
            textureColours.Add(((Bitmap)texture).GetPixel(0, 0).ToArgb());
        // The map's images are dropped only after LoadTextures and the colour reading above.
        map.DiscardInternalTextures_GAME_ONLY();
        Culling.InitAbstractMap(cam, walls, mapWidthX, mapDepthZ);

        Culling.DrawMap();
        device.Present();
        List<int> start = Colours(screen);
        // Every texture colour must show up somewhere among the sampled pixels of the start view.
        Assert.Subset(new HashSet<int>(start), textureColours);

        device.Clear(Color.Black);
        // The second view stands off the map's east side, south of it and raised by the map's
        // depth, looking north and down, so its frame must differ from the start one.
        cam.PositionCamera(new Vector(mapWidthX, mapDepthZ, -mapDepthZ * 0.8f), new Vector(0, -0.7f, 1), new Vector(0, 1, 0));
        Culling.DrawMap();
        device.Present();
        List<int> overview = Colours(screen);
        Assert.Subset(new HashSet<int>(overview), textureColours);
        Assert.NotEqual(start, overview);
    }

    [Fact]
    public void KeyTesterFollowsKeyMessages()
    {
        // The messages go through the program's own message queue, as a key on the window does.
        Type msg = typeof(Form).Assembly.GetType("System.Windows.Forms.Msg");
        // The lookup needs the exact internal parameter types: a handle, the internal Msg enum,
        // wParam and lParam.
        MethodInfo post = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage",
            BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);
        using (Form form = new Form())
        {
            // This first use runs KeyTester's static constructor, which installs its message
            // filter, so it must come before any key message is posted; D2 starts out up.
            Assert.False(KeyTester.KeyIsDownNow(KeyTester.Key.D2));
            // 0x100 is key down, with the key code in wParam; DoEvents then pumps the queue so the
            // filter sees the message.
            post.Invoke(null, new object[] { form.Handle, Enum.ToObject(msg, 0x100), (IntPtr)Keys.D2, IntPtr.Zero });
            Application.DoEvents();
            Assert.True(KeyTester.KeyIsDownNow(KeyTester.Key.D2));
            Assert.False(KeyTester.KeyIsDownNow(KeyTester.Key.D1));
            post.Invoke(null, new object[] { form.Handle, Enum.ToObject(msg, 0x101), (IntPtr)Keys.D2, IntPtr.Zero });
            Application.DoEvents();
            Assert.False(KeyTester.KeyIsDownNow(KeyTester.Key.D2));
        }
    }

    [Fact]
    public void ExperimentBlitsItsPictureIntoTheQuad()
    {
        using (experiment form = new experiment())
        {
            BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;
            // The form's private picS holds the grabbed picture, which must be 64x60.
            Bitmap grab = (Bitmap)((PictureBox)typeof(experiment).GetField("picS", hidden).GetValue(form)).Image;
            Assert.Equal(new Size(64, 60), grab.Size);
            // Rows of a picture 10 pixels wide take 32 bytes, not a whole number of pixels.
            Bitmap narrow = new Bitmap(10, 10, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(narrow))
            {
                g.Clear(Color.FromArgb(200, 40, 0));
            }
            foreach (Bitmap source in new[] { grab, narrow })
            {
                Bitmap blit = new Bitmap(455, 450);
                using (Graphics g = Graphics.FromImage(blit))
                {
                    g.Clear(Color.White);
                }
                Point[] dest = { new Point(0, 0), new Point(200, 50), new Point(180, 255), new Point(50, 300) };
                typeof(experiment).GetMethod("BlitQuad", hidden).Invoke(form, new object[] { source, blit, dest });
                int colour = source.GetPixel(0, 0).ToArgb();
                // (100, 150) lies inside the quad and takes the source's corner colour; (300, 300)
                // lies outside and stays white, and no sampled pixel may have any other colour.
                Assert.Equal(colour, blit.GetPixel(100, 150).ToArgb());
                Assert.Equal(Color.White.ToArgb(), blit.GetPixel(300, 300).ToArgb());
                Assert.Subset(new HashSet<int> { colour, Color.White.ToArgb() }, new HashSet<int>(Colours(blit)));
            }
        }
    }
}
