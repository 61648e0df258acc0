/*
 * Draws triangles and images into an off-screen bitmap, then copies that bitmap to a screen
 * Graphics when Present is called. The constructor builds the buffer and a table of fog
 * colour-matrix attributes. LoadTextures cuts each square texture into two triangular halves, and
 * DrawPrimitive maps those halves onto screen triangles, darkened by distance. A frame is
 * typically Clear, DrawPrimitives, then Present. Textures must be loaded before Textured mode
 * draws a near triangle, because those draws index textures and texRects by TextureNum.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace BraviRel {
    public class TexEng : IDisposable {
        /// <summary>
        /// Bounds for the number of fog levels; the constructor clamps the requested count into
        /// this range.
        /// </summary>
        private const int FOG_LEVELS_MAX = 100, FOG_LEVELS_MIN = 1;
        //*******************************
        Bitmap buffer;    // double buffer
        Graphics grBuffer;    // graphics context of the buffer
        Rectangle bufferRect;    // rectangle of the buffer
        Graphics output;    // screen DC (used for presenting)
        PixelFormat depth;    // pixel format of the screen
        Bitmap[,] textures = null;
        /// <summary>
        /// Entry i scales red, green and blue by 1 - i/levels, so higher indices are darker.
        /// </summary>
        ImageAttributes[] fog = null;    // fog levels
        Rectangle[] texRects = null;
        int numTextures = 0;
        // Scene rendering (CG) related
        SceneRenderingMode renderMode = SceneRenderingMode.Wireframe;
        /// <summary>
        /// Textured triangles at or beyond this distance are filled with a flat gray brush instead
        /// of a texture; the constructor overwrites this default.
        /// </summary>
        float polygonSubstitutionDistance = 1.0f;
        //*******************************
        public TexEng(Size bufSize, PixelFormat pixFormat, Graphics screen, int fogLevels,
                        float polyDistance) {
            depth = pixFormat;
            // createing buffer
            buffer = new Bitmap(bufSize.Width, bufSize.Height, depth);
            grBuffer = Graphics.FromImage(buffer);
            output = screen;
            // set up graphical properties
            bufferRect = new Rectangle(new Point(), bufSize);
            // set clipping regions
            grBuffer.SetClip(bufferRect);
            // Clipping the screen context to the buffer rectangle keeps Present and FullClear
            // inside the same area as the buffer.
            output.SetClip(bufferRect);
            // set the same rendering quality on both contexts
            grBuffer.SmoothingMode = output.SmoothingMode = SmoothingMode.None;
            grBuffer.CompositingQuality = output.CompositingQuality = CompositingQuality.AssumeLinear;
            grBuffer.InterpolationMode = output.InterpolationMode =
                            InterpolationMode.NearestNeighbor;
            // no pixel offset
            grBuffer.PixelOffsetMode = PixelOffsetMode.None;
            // set to use halved pixel offset mode in the buffer
            grBuffer.PixelOffsetMode = PixelOffsetMode.Half;
            // set some rendering supports
            polygonSubstitutionDistance = polyDistance;
            // For example, 0 requested levels becomes 1 and 250 becomes 100, so the fog array is
            // never empty.
            if (fogLevels < FOG_LEVELS_MIN) fogLevels = FOG_LEVELS_MIN;
            else if (fogLevels > FOG_LEVELS_MAX) fogLevels = FOG_LEVELS_MAX;
            fog = CreateFogAttribsBuffer(fogLevels);
        }
        //*******************************
        ImageAttributes GetFogAttrib(float distance) {
            // Distance is expected in 0..1 and is scaled to an index: with 10 levels, 0.35 gives
            // index 3 (brightness 0.7); 1.0 gives 10, which is clamped to the last entry, 9.
            int n = (int)(distance * fog.Length);
            return fog[n < fog.Length ? n : fog.Length - 1];
        }
        Brush GetFogBrush(float distance) {
            // Brightness falls linearly with distance: 0.25 gives 255 - 63.75, truncated to 191.
            // The caller owns and must dispose the new brush.
            int c = (int)(255 - distance * 255);
            return new SolidBrush(Color.FromArgb(c, c, c));
        }
        ImageAttributes[] CreateFogAttribsBuffer(int fogLevels) {
            ImageAttributes[] attribs = new ImageAttributes[fogLevels];
            float n = 0;
            for (int i = 0; i < fogLevels; i++) {
                // With 4 levels this yields 1, 0.75, 0.5 and 0.25; alpha stays unchanged because
                // its matrix row is identity.
                n = 1 - i * (1.0f / fogLevels);
                attribs[i] = new ImageAttributes();
                attribs[i].SetColorMatrix(new ColorMatrix(new float[][]{
															new float[5]{n, 0, 0, 0, 0},
															new float[5]{0, n, 0, 0, 0},
															new float[5]{0, 0, n, 0, 0},
															new float[5]{0, 0, 0, 1, 0},
															new float[5]{0, 0, 0, 0, 1}}));
            }
            return attribs;
        }
        //*******************************
        public void Clear(Color background) {
            // Only the buffer is filled; the screen keeps its old pixels until Present or
            // FullClear.
            using (Brush brush = new SolidBrush(background))
                grBuffer.FillRectangle(brush, 0, 0,
                                        buffer.Width, buffer.Height);
        }
        public void FullClear(Color background) {
            Clear(background);
            output.Clear(background);
        }
        public void Present() {
            // The buffer is copied at its own pixel size to the screen origin.
            output.DrawImageUnscaled(buffer, 0, 0);
        }
        public void DrawPrimitives(Primitive[] list) {
            for (int i = 0; i < list.Length; i++) {
                DrawPrimitive(list[i]);
            }
        }
        public void DrawPrimitive(Primitive thing) {
            // Non-triangle primitives draw themselves through their own Draw method rather than
            // into this buffer.
            if (thing is ScreenTriangle) {
                ScreenTriangle tri = (ScreenTriangle)thing;
                switch (renderMode) {
                    case SceneRenderingMode.Textured:
                        // Triangles failing this test are skipped in Textured mode only; Wireframe
                        // mode outlines every triangle.
                        if (tri.IsClockwise == tri.IsUpper) {	// checking that A & C are left in upper of rightest side
                            if (tri.Distance >= polygonSubstitutionDistance) {
                                using (Brush fogBrush = GetFogBrush(tri.Distance))
                                    grBuffer.FillPolygon(fogBrush,
                                                        new PointF[] {
															tri.A, tri.B, tri.C});
                            } else {
                                Point a;
                                // For a lower triangle the first mapped point is B + C - A, the
                                // fourth corner of the parallelogram on A, B, C. For example,
                                // A=(0,0), B=(10,0), C=(0,10) gives (10,10).
                                if (tri.IsUpper) a = tri.A;
                                else a = new Point(tri.A.X + (tri.B.X - tri.A.X) + (tri.C.X - tri.A.X),
                                                         tri.A.Y + (tri.B.Y - tri.A.Y) + (tri.C.Y - tri.A.Y));
                                // The three points receive the upper-left, upper-right and
                                // lower-left corners of the source rectangle. Column 0 holds the
                                // upper half and column 1 the lower half of texture TextureNum.
                                grBuffer.DrawImage(textures[tri.TextureNum, tri.IsUpper ? 0 : 1],
                                                        new PointF[]{
                                                                a,
                                                                tri.B,
                                                                tri.C},
                                                        texRects[tri.TextureNum],
                                                        GraphicsUnit.Pixel,
                                                        GetFogAttrib(tri.Distance));
                            }
                        }
                        break;
                    case SceneRenderingMode.Wireframe:
                        // Drawn regardless of distance or winding.
                        grBuffer.DrawPolygon(Pens.DarkGreen, new PointF[] { tri.A, tri.B, tri.C });
                        break;
                }
            } else thing.Draw();
        }
        public enum PlainImageAlignment {
            TopLeft = 0,
            TopCenter,
            TopRight,
            MiddleLeft,
            MiddleCenter,
            MiddleRight,
            BottomLeft,
            BottomCentre,
            BottomRight
        };
        /// <summary>
        /// TopLeft has no case and keeps the 0,0 defaults. Centering uses integer division, e.g. a
        /// 100-pixel-wide image in a 640 buffer lands at x = 270. An image larger than the buffer
        /// gets a negative offset and is clipped.
        /// </summary>
        public void DrawPlainImage(Image img, PlainImageAlignment align) {
            int x = 0, y = 0;
            switch (align) {
                case PlainImageAlignment.TopCenter:
                    x = (bufferRect.Width - img.Width) / 2;
                    break;
                case PlainImageAlignment.TopRight:
                    x = bufferRect.Width - img.Width;
                    break;
                case PlainImageAlignment.MiddleLeft:
                    y = (bufferRect.Height - img.Height) / 2;
                    break;
                case PlainImageAlignment.MiddleCenter:
                    x = (bufferRect.Width - img.Width) / 2;
                    y = (bufferRect.Height - img.Height) / 2;
                    break;
                case PlainImageAlignment.MiddleRight:
                    x = bufferRect.Width - img.Width;
                    y = (bufferRect.Height - img.Height) / 2;
                    break;
                case PlainImageAlignment.BottomLeft:
                    y = bufferRect.Height - img.Height;
                    break;
                case PlainImageAlignment.BottomCentre:
                    x = (bufferRect.Width - img.Width) / 2;
                    y = bufferRect.Height - img.Height;
                    break;
                case PlainImageAlignment.BottomRight:
                    x = bufferRect.Width - img.Width;
                    y = bufferRect.Height - img.Height;
                    break;
            }
            // The whole image is drawn at its own pixel size at x, y.
            grBuffer.DrawImage(img, x, y, new RectangleF(new Point(), img.Size), GraphicsUnit.Pixel);
        }
        /// <summary>
        /// Produces two copies of the texture, each with one triangle painted in a key colour that
        /// is then made transparent. The upper copy keeps the top-left triangle and the lower copy
        /// keeps the bottom-right one. The 2-pixel offsets make each hidden triangle slightly
        /// smaller, so the two kept halves overlap along the diagonal.
        /// </summary>
        void SplitSquareTexture(ref Image texture, out Bitmap upper, out Bitmap lower) {
            // generating upper texture
            Bitmap upp = new Bitmap(texture);
            Bitmap low = new Bitmap(texture);
            Graphics gr = null;
            // defining points
            int xmin = 0, xmax = upp.Width, ymin = 0, ymax = upp.Height;
            // creating brush for shadowing corners of textures
            Color shadowColor = Color.FromArgb(190, 140, 135);
            Brush shadow = new SolidBrush(shadowColor);
            // shadowing corners of upper image
            gr = Graphics.FromImage(upp);
            // SourceCopy makes the shadow fill replace pixels instead of blending with them.
            gr.CompositingMode = CompositingMode.SourceCopy;
            gr.DrawImageUnscaled(texture, 0, 0);
            gr.FillPolygon(shadow, new Point[]{
													new Point(xmin, ymax),
													new Point(xmax, ymin + 2),
													new Point(xmax, ymax)});
            gr.Dispose();
            // shadowing corners of lower image
            gr = Graphics.FromImage(low);
            gr.CompositingMode = CompositingMode.SourceCopy;
            gr.DrawImageUnscaled(texture, 0, 0);
            gr.FillPolygon(shadow, new Point[]{
													new Point(xmin, ymin),
													new Point(xmax, ymin),
													new Point(xmin, ymax - 2)});
            gr.Dispose();
            shadow.Dispose();
            // making transparent color of textures
            upp.MakeTransparent(shadowColor);
            low.MakeTransparent(shadowColor);
            upper = upp;
            lower = low;
        }
        /// <summary>
        /// Returns false for a null or empty list, or if any split throws. The arrays are replaced
        /// before the loop, so a failure part way leaves them partly filled while numTextures keeps
        /// its old value.
        /// </summary>
        public bool LoadTextures(List<Image> images) {
            if (images == null || images.Count == 0) return false;
            textures = new Bitmap[images.Count, 2];
            texRects = new Rectangle[images.Count];
            try {
                for (int i = 0; i < images.Count; i++) {
                    Image img = images[i];
                    // Image i supplies both halves at textures[i, 0] and textures[i, 1] and its
                    // source rectangle at texRects[i]; triangles select them through TextureNum.
                    SplitSquareTexture(ref img, out textures[i, 0], out textures[i, 1]);
                    texRects[i] = new Rectangle(new Point(), img.Size);
                }
            } catch {
                return false;
            }
            // Set only after every image is split; Dispose uses it to bound its texture loop.
            numTextures = images.Count;
            return true;
        }
        public enum SceneRenderingMode {
            Textured,
            Wireframe
        };
        /// <summary>
        /// Defaults to Wireframe, so textures are not needed until this is switched to Textured.
        /// </summary>
        public SceneRenderingMode RenderMode {
            get { return renderMode; }
            set { renderMode = value; }
        }
        #region IDisposable Members
        /// <summary>
        /// Releases the buffer, its Graphics, the loaded textures and the fog attributes. The
        /// screen Graphics passed to the constructor is not disposed here.
        /// </summary>
        public void Dispose() {
            buffer.Dispose();
            buffer = null;
            grBuffer.Dispose();
            for (int i = 0; i < numTextures; i++) {
                if (textures[i, 0] != null) textures[i, 0].Dispose();
                if (textures[i, 1] != null) textures[i, 1].Dispose();
            }
            for (int i = 0; i < fog.Length; i++) fog[i].Dispose();
            textures = null; fog = null; texRects = null; numTextures = 0;
        }
        #endregion
    }
}
