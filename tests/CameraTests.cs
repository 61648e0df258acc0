/*
 * Checks Camera's view transform, screen projection, movement and mouse turning, each test
 * starting from the default start camera after Update has built its matrices.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

public class CameraTests
{
    // At (1, 1, -2) looking along +z, as every map starts.
    private static Camera StartCamera()
    {
        Camera cam = Camera.CreateDefaultStartCamera();
        cam.Update();
        return cam;
    }

    /// <summary>
    /// Moves and rotations are done in floats, so positions after them are compared within 1e-4
    /// rather than exactly.
    /// </summary>
    private static bool Near(Vector a, Vector b)
    {
        return (a - b).Magnitude() < 1e-4;
    }

    [Fact]
    public void UpdateMakesWorldViewAndCentre()
    {
        Camera cam = StartCamera();
        // The world-to-view matrix puts the camera at the origin, so (1, 1, 3), five units ahead,
        // maps to (0, 0, 5); Center lies SphereRadius ahead along the view axis.
        Assert.True(cam.WorldView * cam.Position == new Vector(0, 0, 0));
        Assert.True(cam.WorldView * new Vector(1, 1, 3) == new Vector(0, 0, 5));
        Assert.True(cam.Center == cam.Position + new Vector(0, 0, cam.SphereRadius));

        // A point on the view axis lands in the middle of the screen, and a point behind the
        // camera comes back as (0, 0, 0).
        Assert.True(cam.ViewScreen(new Vector(0, 0, 5)) == new Vector(400, 300, 0));
        Assert.True(cam.ViewScreen(new Vector(0, 0, -1)) == new Vector(0, 0, 0));
        // View x is mirrored on the screen, view y goes up.
        Vector upLeft = cam.ViewScreen(new Vector(1, 1, 5));
        Assert.True(upLeft.X < 400 && upLeft.Y < 300);
    }

    [Fact]
    public void MoveAndRotate()
    {
        // lookAt is the view direction: moving goes along it and keeps it, turning turns it.
        Camera cam = StartCamera();
        cam.MoveCamera(2);
        Assert.True(Near(cam.Position, new Vector(1, 1, 0)));
        Assert.True(cam.LookAt == new Vector(0, 0, 1));
        // WorldView is rebuilt only by Update: after moving 2 ahead, the same point is 3 away.
        cam.Update();
        Assert.True(cam.WorldView * new Vector(1, 1, 3) == new Vector(0, 0, 3));

        cam.RotateView((float)System.Math.PI / 2, 0, 1, 0);
        Assert.True(Near(cam.LookAt, new Vector(1, 0, 0)));
        Assert.True(Near(cam.Position, new Vector(1, 1, 0)));
    }

    [Fact]
    public void StrafeMovesSideways()
    {
        Camera cam = StartCamera();
        cam.StrafeCamera(2);
        Assert.True(Near(cam.Position, new Vector(1, 1, -2) + cam.Strafe * 2));
        Assert.True(cam.LookAt == new Vector(0, 0, 1));
        Assert.Equal(0, cam.Strafe.DotProd(new Vector(0, 0, 1)));
        Assert.Equal(1, cam.Strafe.Magnitude(), 5);
    }

    [Fact]
    public void MouseTurnsTheView()
    {
        Camera cam = StartCamera();
        // A cursor at the screen centre leaves the view as it was, while one 100 pixels to the
        // right turns it.
        Cursor.Position = new Point(400, 300);
        cam.SetViewByMouse();
        Assert.True(cam.LookAt == new Vector(0, 0, 1));
        Cursor.Position = new Point(500, 300);
        cam.SetViewByMouse();
        Assert.False(cam.LookAt == new Vector(0, 0, 1));
    }
}
