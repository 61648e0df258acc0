using System;
using System.Windows.Forms;

namespace DoomSharp
{
  static class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
      // Must run before any window is created for visual styles to apply.
      Application.EnableVisualStyles();
      if (args.Length > 0 && args[0] == "experiment")
        Application.Run(new experiment());
      else
        Application.Run(new Form1());
    }
  }
}
