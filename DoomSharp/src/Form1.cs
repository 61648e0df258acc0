/*
 * Loads a map file, sizes the window to the map's starting camera and builds a renderer that draws
 * through the form's Graphics, then runs a render loop on the UI thread. Each frame reads keys to
 * reposition the camera, calls Culling.DrawMap and presents the result, pumping messages so input
 * and closing still arrive. The camera and renderer are shared with every Primitive through static
 * fields. The loop ends only when the running flag is cleared, after which it disposes the
 * renderer and graphics and exits the process.
 */
using System;
using System.Windows.Forms;

namespace DoomSharp
{
  public partial class Form1 : Form
  {
    public Form1()
    {
      InitializeComponent();
      // Opaque with UserPaint stops Windows erasing the background, so nothing flickers over the
      // frames drawn through screen.
      this.SetStyle(ControlStyles.UserPaint
      | ControlStyles.Opaque
      | ControlStyles.AllPaintingInWmPaint
      | ControlStyles.OptimizedDoubleBuffer, true);
    }

    /// <summary>
    /// Cleared only by EndRendering; GameLoop checks it once per frame.
    /// </summary>
    private bool running = true;
    private BraviRel.TexEng device;
    private System.Drawing.Graphics screen;
    private Camera cam;
    private BraviRel.Primitive[] walls;
    private int mapWidthX, mapDepthZ;
    private GameTimer t = new GameTimer();
    private System.Drawing.Image gunSight, healthBar;

    private void Form1_Load(object sender, System.EventArgs e)
    {
      System.Threading.Thread.CurrentThread.Priority =
        System.Threading.ThreadPriority.AboveNormal;

      BraviRel.Map map = BraviRel.Map.FromFile(Application.StartupPath+"/testmap.dsm");
      map.GetMapExtents(out mapWidthX, out mapDepthZ);
      cam = map.StartCam;

      this.SetClientSizeCore(cam.ScreenSize.Width, cam.ScreenSize.Height);

      Closing += new System.ComponentModel.CancelEventHandler(this.EndRendering);

      Application.DoEvents();

      device = new BraviRel.TexEng(cam.ScreenSize,
        System.Drawing.Imaging.PixelFormat.Format32bppPArgb,
        screen = this.CreateGraphics(), 100, 0.8f);
      device.FullClear(System.Drawing.Color.Black);
      device.RenderMode =
        BraviRel.TexEng.SceneRenderingMode.Textured;

      // These are static, so every Primitive uses this camera and renderer; both are set before
      // culling is initialised.
      BraviRel.Primitive.Cam = cam;
      BraviRel.Primitive.Renderer = device;

      this.walls = map.GetWalls();
      // On failure the renderer is dropped and GameLoop is never posted, so the form stays open
      // without drawing.
      if (!device.LoadTextures(map.MapTextures))
      {
        System.Windows.Forms.MessageBox.Show(
          "Couldn't load textures.");
        device.Dispose();
        device = null;
        return;
      }
      map.DiscardInternalTextures_GAME_ONLY();
      BraviRel.Culling.InitAbstractMap(cam, walls, mapWidthX, mapDepthZ);

      Show();
      Application.DoEvents();
      // Posting the loop lets Form1_Load return first; the loop then runs on the UI thread and
      // relies on DoEvents for input.
      BeginInvoke(new MethodInvoker(GameLoop));
    }

    private void GameLoop()
    {
      while (running)
      {
        this.MoveCamera();

        BraviRel.Culling.DrawMap();

        device.Present();

        Application.DoEvents();
      }
      device.Dispose();
      screen.Dispose();
      // Ends the whole process rather than returning to the message loop.
      Environment.Exit(0);
    }

    private void MoveCamera()
    {
      // Keys 1 to 4 pick fixed views from each side of the map; for a 100 by 200 map, key 1 puts
      // the camera at (100, 200, -160) looking down along +Z.
      if (KeyTester.KeyIsDownNow(KeyTester.Key.D1))
      {
        device.Clear(System.Drawing.Color.Black);
        cam.PositionCamera(
          new Vector(mapWidthX, mapDepthZ,
            -mapDepthZ*0.8f),
          new Vector(0, -0.7f, 1),
          new Vector(0, 1, 0));
      }
      else
        if (KeyTester.KeyIsDownNow(KeyTester.Key.D2))
        {
          device.Clear(System.Drawing.Color.Black);
          cam.PositionCamera(
            new Vector(-mapWidthX*0.8f, mapWidthX, mapWidthX),
            new Vector(1, -0.7f, 0),
            new Vector(0, 1, 0));
        }
        else
          if (KeyTester.KeyIsDownNow(KeyTester.Key.D3))
          {
            device.Clear(System.Drawing.Color.Black);
            cam.PositionCamera(
              new Vector(mapWidthX, mapDepthZ,
                mapDepthZ*2.8f),
              new Vector(0, -0.7f, -1),
              new Vector(0, 1, 0));
          }
          else
            if (KeyTester.KeyIsDownNow(KeyTester.Key.D4))
            {
              device.Clear(System.Drawing.Color.Black);
              cam.PositionCamera(
                new Vector(mapWidthX*2.8f, mapWidthX, mapWidthX),
                new Vector(-1, -0.7f, 0),
                new Vector(0, 1, 0));
            }
    }

    protected void EndRendering(object sender,
        System.ComponentModel.CancelEventArgs ea)
    {
      running = false;
    }

    private void Form1_Click(object sender, EventArgs e)
    {

    }


  }
}
