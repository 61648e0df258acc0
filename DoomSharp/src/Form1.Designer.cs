using DoomSharp.Properties;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace DoomSharp
{
  public partial class Form1
  {
    private IContainer components;

    /// <summary>
    /// Releases designer components only when disposing is true; the base call must run either way.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.CausesValidation = false;
      this.ClientSize = new System.Drawing.Size(484, 293);
      this.FormBorderStyle =
        System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Name = "Form1";
      this.StartPosition =
        System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "Form1";
      this.Load += new System.EventHandler(this.Form1_Load);
      this.Click += new System.EventHandler(this.Form1_Click);
      this.ResumeLayout(false);

    }
  }
}
