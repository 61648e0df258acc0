using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace DoomSharp
{
  public partial class experiment : Form
  {
    // This struct is used for the direct pixel manipulation,
    // don't worry about the fact that the channels are in a different
    // order from the 'Red,Green,Blue' sequence
    public struct RGB24
    {
      public byte Blue;
      public byte Green;
      public byte Red;
    }

    public experiment()
    {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private Button button1;

    private PictureBox picS;

    private PictureBox picD;

    private Container components = null;

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources =
        new System.ComponentModel.ComponentResourceManager(
        typeof(experiment));
      this.button1 = new System.Windows.Forms.Button();
      this.picS = new System.Windows.Forms.PictureBox();
      this.picD = new System.Windows.Forms.PictureBox();
      ((System.ComponentModel.ISupportInitialize)(this.picS)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.picD)).BeginInit();
      this.SuspendLayout();
      // 
      // button1
      // 
      this.button1.Location = new System.Drawing.Point(420, 471);
      this.button1.Name = "button1";
      this.button1.Size = new System.Drawing.Size(120, 35);
      this.button1.TabIndex = 0;
      this.button1.Text = "button1";
      this.button1.Click += new System.EventHandler(this.button1_Click);
      // 
      // picS
      // 
      this.picS.AutoSize = true;
      this.picS.Image = ((System.Drawing.Image)(resources.GetObject("picS.Image")));
      this.picS.Location = new System.Drawing.Point(12, 15);
      this.picS.Name = "picS";
      this.picS.Size = new System.Drawing.Size(64, 60);
      this.picS.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
      this.picS.TabIndex = 1;
      this.picS.TabStop = false;
      // 
      // picD
      // 
      this.picD.Location = new System.Drawing.Point(90, 15);
      this.picD.Name = "picD";
      this.picD.Size = new System.Drawing.Size(455, 450);
      this.picD.TabIndex = 2;
      this.picD.TabStop = false;
      // 
      // experiment
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(552, 510);
      this.Controls.Add(this.picS);
      this.Controls.Add(this.picD);
      this.Controls.Add(this.button1);
      this.Name = "experiment";
      this.Text = "experiment";
      ((System.ComponentModel.ISupportInitialize)(this.picS)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.picD)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private void button1_Click(object sender, System.EventArgs e)
    {
      // The grab image must be 24bit per pixel for this to work
      // if your 'picS.Image' is an icon of 16 or 32bits
      // then save your bitmap as 24 format
      Bitmap grab = (Bitmap)picS.Image;
      // The actual blit must work in a 24bit bitmap as well
      Bitmap blit = new Bitmap(picD.Width, picD.Height);

      // Set any breakpoint here to check the speed of the blit
      GameTimer t = new GameTimer();
      t.Mark();

      ///////////////////////////////////////
      // this points defines the quad region where the 'grab' image will be mapped;
      // try changing the values and see the deformation
      Point[] dest = { new Point(0, 0), new Point(200, 50),
                       new Point(180, 255), new Point(50, 300) };

      BlitQuad(ref grab, ref blit, ref dest);

      double elapsedTime = t.GetElapsedTime();

      // trickery to show the actual image
      // we grab the images to the screen, this is done only to display the blitted image int the 'blit' bitmap,
      // your code doesn't have to do this
      Graphics gr = picD.CreateGraphics();
      gr.DrawImageUnscaled(blit, 0, 0);
      gr.Dispose();
      blit.Dispose();

      // DEBUG:
      this.Text = (1 / elapsedTime).ToString();
    }

    // This function blits a 24 bpp bitmap into a quad defined by 'pts'
    // the 'dest' bitmap must be 24bpp as well
    // the 'pts' has to be an array with at least 4 points defining 
    // the destination region
    unsafe private void BlitQuad(ref Bitmap source,
                                 ref Bitmap dest,
                                 ref Point[] pts)
    {
      // define the trajectories that each LINE will follow
      // we call them A and B for simplicity
      // B always follows A (this is why the function works only
      // for convex quadrilaterals)
      Trajectory A = new Trajectory(pts[0], pts[3]);
      Trajectory B = new Trajectory(pts[1], pts[2]);

      // this is a line that goes along the width of the quadrilater
      // define by a start point '(pax, pay)' and an end point '(pbx, pby)'
      Trajectory line = null;

      BitmapData bmpDataGrab = source.LockBits(
          new Rectangle(new Point(0, 0), source.Size),
          ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

      BitmapData bmpDataBlit = dest.LockBits(
        new Rectangle(new Point(0, 0), dest.Size),
        ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

      RGB24* pGrab = (RGB24*)bmpDataGrab.Scan0.ToPointer();
      RGB24* pBlit = (RGB24*)bmpDataBlit.Scan0.ToPointer();

      uint j, i;
      // find out which of the trajectories 'A' or 'B' is the longest and update the other trajectory's
      // length to have the same value, this way, both have the same length
      float length = A.Length = B.Length = Math.Max(A.Length, B.Length);

      // height of the source bitmap
      int hSource = bmpDataGrab.Height;

      // number of bytes per line in the loaded raw data
      int pitchGrab = bmpDataGrab.Stride;

      // number of pixels per line
      int maxXSource = bmpDataGrab.Width;

      // number of bytes per line in the destination bitmap
      int pitchBlit = bmpDataBlit.Stride;

      // Runs through the trajectories
      for (i = 0; i < length; ++i)
      {
        // Finds out the byte offset of the line of the 'grab' bitmap from which we are going to copy
        int ySource = (int)((i / length) * hSource) * pitchGrab;

        // updates the line to follow from 'A.GetNext()' to 'B.GetNext()'
        line = new Trajectory(A.GetNext(), B.GetNext());

        // gets the length of the line
        float lineLength = line.Length;

        // we will use this 'x' to locate the 'x' that we are
        // going to read from the source image
        int x;

        // (X,Y): Destiny coordinates
        int X, Y;

        // Runs through the current line
        for (j = 0; j < lineLength; ++j)
        {
          // gets the next point to be blitted
          line.GetNext(out X, out Y);

          // we are looking for this 'x' along the line of the source
          x = (int)((j / lineLength) * maxXSource);

          // let's do the blitting
          *((RGB24*)((byte*)pBlit + Y * pitchBlit) + X) = *((RGB24*)((byte*)pGrab + ySource) + x);
        }
      }
      // unlock the bitmaps
      source.UnlockBits(bmpDataGrab);
      dest.UnlockBits(bmpDataBlit);
    }
  }
}
