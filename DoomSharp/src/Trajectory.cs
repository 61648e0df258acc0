using System;
using System.Drawing;

namespace DoomSharp
{
  // this class defines a straight path from 'Point A' 
  // to 'Point B'
  public class Trajectory
  {
    // A class representing a straight Trajectory.
    private float pax, pay, pbx, pby;
    private float dx, dy, incX, incY, xx, yy;
    /// <summary>
    /// Truncated straight-line distance, which also serves as the step count, so (0,0) to (3,4)
    /// gives 5.
    /// </summary>
    private int length;

    public Trajectory(Point a, Point b)
    {
      xx = pax = a.X;
      yy = pay = a.Y;
      pbx = b.X;
      pby = b.Y;
      dx = pbx - pax;
      dy = pby - pay;

      // integer length
      length = (int)Math.Sqrt(dx * dx + dy * dy);

      // compute the increments between start and end points
      ComputeIncrements();
    }

    // this function computes the per-step increments
    // from startpoint to endpoint
    private void ComputeIncrements()
    {
      // increments for the iteration
      incX = dx / length;
      // Spreads the span over length steps: (3,4) over 5 steps gives 0.6, 0.8; setting Length to
      // 10 halves both.
      incY = dy / length;
    }

    // returns the next coordinate in the Trajectory
    public Point GetNext()
    {
      // Returns the position before advancing, so the first call yields point a; the casts
      // truncate toward zero.
      Point p = new Point((int)xx, (int)yy);
      // updates positions
      xx += incX;
      yy += incY;
      return p;
    }

    // stores the next point in the 'x' and 'y' variables.
    // Remark: this function is faster than the 'Point GetNext()'
    // function because it doesn't allocate any temporary memory,
    // USE THIS ONE IF YOU CAN, specially in times critical situations.
    public void GetNext(out int x, out int y)
    {
      // current screen position
      x = (int)xx;
      y = (int)yy;
      // updates positions
      xx += incX;
      yy += incY;
    }

    // the length of the trajectory
    public int Length
    {
      // obtaining the length
      get { return this.length; }

      // updating the length
      set
      {
        // update value
        this.length = value;

        // updates the increments because of the new length
        ComputeIncrements();
      }
    }
  }
}
