using System.Windows.Forms;

namespace DoomSharp
{
  // Tells whether a key is held down, learnt from the key-down and key-up
  // messages that reach the program.
  public class KeyTester : IMessageFilter
  {
    public enum Key
    {
      D1 = (int)Keys.D1,
      D2 = (int)Keys.D2,
      D3 = (int)Keys.D3,
      D4 = (int)Keys.D4
    }

    private const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101;
    private static bool[] keysDown = new bool[256];

    static KeyTester()
    {
      Application.AddMessageFilter(new KeyTester());
    }

    public static bool KeyIsDownNow(Key key)
    {
      return keysDown[(int)key];
    }

    public bool PreFilterMessage(ref Message m)
    {
      if (m.Msg == WM_KEYDOWN || m.Msg == WM_KEYUP)
        keysDown[(int)m.WParam & 0xFF] = m.Msg == WM_KEYDOWN;
      return false;
    }
  }
}
