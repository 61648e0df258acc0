/*
 * Checks the Vector and Matrix arithmetic, GameTimer and Trajectory that the game and renderer
 * rely on.
 */
using System;
using System.Drawing;
using DoomSharp;
using Xunit;

// Forms, cursor and the renderers' shared statics are used from one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MathsTests
{
    [Fact]
    public void VectorOperations()
    {
        Vector a = new Vector(3, 0, 4), b = new Vector(0, 2, 0);
        Assert.True(a + b == new Vector(3, 2, 4));
        Assert.True(a - b == new Vector(3, -2, 4));
        Assert.True(-a == new Vector(-3, 0, -4));
        Assert.True(a * 2 == 2 * a && a * 2 == new Vector(6, 0, 8));
        // Dividing a number by a vector gives the same result as dividing the vector by that
        // number.
        Assert.True(a / 2 == 2 / a && a / 2 == new Vector(1.5f, 0, 2));
        Assert.True(a != b);
        // The equality operators accept null on either side.
        Assert.True(a != null && null != a && !(a == null) && (Vector)null == null);
        Assert.Equal(5, a.Magnitude());
        Assert.True(a.Normalise() == new Vector(0.6f, 0, 0.8f));
        // A zero vector normalises to itself rather than to not-a-number values.
        Assert.True(new Vector().Normalise() == new Vector());
        a.NormaliseThis();
        Assert.Equal(1, a.Magnitude(), 5);
        Assert.Equal(0, a.DotProd(b));
        Assert.Equal(Math.PI / 2, a.AngleBetween(b), 5);
        // Rounding takes the ratio for a vector and itself past 1; a zero vector has no angle.
        Vector c = new Vector(0.1f, 1, 0.3f);
        Assert.Equal(0, c.AngleBetween(c));
        Assert.Equal(Math.PI, c.AngleBetween(-c), 5);
        Assert.Equal(0, c.AngleBetween(new Vector()));
        Assert.True(new Vector(1, 0, 0).CrossProd(new Vector(0, 1, 0)) == new Vector(0, 0, 1));
        // Z is dropped and x and y are truncated towards zero: 3.9 gives 3 and -0.5 gives 0.
        Assert.Equal(new Point(3, 0), new Vector(3.9f, -0.5f, 7).To2DPointFromXY());
    }

    [Fact]
    public void MatrixOperations()
    {
        Matrix id = new Matrix(4);
        id.Identity();
        Matrix m = new Matrix(new float[,] { { 1, 2, 0, 0 }, { 3, 4, 0, 0 }, { 0, 0, 1, 0 }, { 5, 6, 7, 1 } });
        Assert.Equal(2, (m + id)[0, 0]);
        Assert.Equal(0, (m - id)[2, 2]);
        Assert.Equal(m[3, 1], (m * id)[3, 1]);
        // Entry (0, 1) of m times m is row 0 of m dotted with column 1: 1*2 + 2*4 = 10.
        Assert.Equal(1 * 2 + 2 * 4, (m * m)[0, 1]);
        // Row-vector product: row 3 translates a point (W = 1).
        Vector v = m * new Vector(1, 1, 1);
        Assert.True(v == new Vector(1 + 3 + 5, 2 + 4 + 6, 1 + 7));
        Assert.Equal(1, v.W);
    }

    [Fact]
    public void TimerMeasuresElapsedSeconds()
    {
        GameTimer t = new GameTimer();
        t.Mark();
        System.Threading.Thread.Sleep(100);
        float elapsed = t.GetElapsedTime();
        // Elapsed time is in seconds; the wide range allows for the sleep running long.
        Assert.InRange(elapsed, 0.05f, 5f);
    }

    [Fact]
    public void TrajectoryStepsFromAToB()
    {
        Trajectory path = new Trajectory(new Point(0, 0), new Point(3, 4));
        // A path from (0, 0) to (3, 4) has Length 5; the first GetNext gives the start, the loop's
        // last step gives (2, 3) and the next call gives the end.
        Assert.Equal(5, path.Length);
        Assert.Equal(new Point(0, 0), path.GetNext());
        int x = 0, y = 0;
        for (int i = 1; i < path.Length; i++)
            path.GetNext(out x, out y);
        Assert.Equal(new Point(2, 3), new Point(x, y));
        Assert.Equal(new Point(3, 4), path.GetNext());

        Trajectory doubled = new Trajectory(new Point(0, 0), new Point(3, 4));
        // Setting Length to 10 stretches the same line over more steps, so the fourth step has
        // only reached (0, 1).
        doubled.Length = 10;
        for (int i = 0; i < 3; i++)
            doubled.GetNext();
        doubled.GetNext(out x, out y);
        Assert.Equal(new Point(0, 1), new Point(x, y));
    }
}
