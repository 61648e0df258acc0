using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;

[Serializable]
public class Camera
{
    public const int DEFAULT_SCREEN_WIDTH = 800;
    public const int DEFAULT_SCREEN_HEIGHT = 600;

    private System.Drawing.Size m_screenSize;

    private Vector m_position;                            // position of camera
    private Vector m_lookAt;                              // camera looks at this vector
    private Vector m_up;                                  // points to the roof from the camera
    private Vector m_strafe;

    private Matrix m_worldView;                             // the matrix for world space -> view space

    private int m_screenWidth;
    private int m_screenHeight;
    private int m_centerWidth;
    private int m_centerHeight;

    private float m_currentRotX;

    private float m_farPlane;
    private float m_nearPlane;

    private float m_widthNearPlane;
    private float m_widthFarPlane;
    private float m_heightNearPlane;
    private float m_heightFarPlane;

    private float m_effectiveFOV;
    private float m_fov;

    private Vector[] m_fovCorners;

    private Vector m_center;
    private float m_sphereRadius;

    /// <summary>
    /// Screen size is 800x600, so the centre is (400, 300); the camera starts at (1, 1, -2) with
    /// lookAt (0, 0, 1) and up along +Y.
    /// </summary>
    public static Camera CreateDefaultStartCamera()
    {
        Camera cam = new Camera(new Size(DEFAULT_SCREEN_WIDTH, DEFAULT_SCREEN_HEIGHT));
        cam.PositionCamera(new Vector(1, 1, -2), new Vector(0, 0, 1), new Vector(0, 1, 0));

        return cam;
    }

    /// <summary>
    /// Defines the camera viewport
    /// </summary>
    public Size ScreenSize
    {
        get { return m_screenSize; }
    }

    /// <summary>
    /// Position, lookAt and up stay null until PositionCamera is called; Update, the move methods
    /// and the rotation methods need them set first.
    /// </summary>
    public Camera(Size screenSize)
    {
        m_position = null;
        m_lookAt = null;
        m_up = null;
        m_worldView = new Matrix(4);
        m_screenSize = screenSize;
        m_screenWidth = m_screenSize.Width;
        m_screenHeight = m_screenSize.Height;
        m_centerWidth = m_screenWidth / 2;
        m_centerHeight = m_screenHeight / 2;

        m_farPlane = 18.0f;
        m_nearPlane = 1.0f;

        // Math.Tan takes radians, so 45 here is radians, not degrees.
        m_widthNearPlane = 2 * (float)Math.Tan(45) * m_nearPlane;
        m_widthFarPlane = 2 * (float)Math.Tan(45) * (m_nearPlane + m_farPlane);

        float ratio = (float)m_screenWidth / m_screenHeight;

        m_heightNearPlane = m_widthNearPlane / ratio;
        m_heightFarPlane = m_widthFarPlane / ratio;

        // Pi/4 radians, that is 45 degrees; Tan(pi/8) is about 0.414, and that scales the
        // projection below.
        m_fov = 0.7853982f;

        m_effectiveFOV = (float)Math.Tan(m_fov / 2);

        m_fovCorners = new Vector[4];
        // Runs after m_fov and m_farPlane are set because the radius depends on both; later
        // changes to Fov or FarPlane do not recompute it.
        m_sphereRadius = CalcSphereRadius();

        m_center = new Vector();
    }

    #region Properties

    public Matrix WorldView
    {
        get { return m_worldView; }
    }

    public Vector Position
    {
        get { return m_position; }
    }

    public Vector LookAt
    {
        get { return m_lookAt; }
    }
    public Vector Up
    {
        get { return m_up; }
    }
    public Vector Strafe
    {
        get { return m_strafe; }
    }

    public float FarPlane
    {
        get { return m_farPlane; }
        set { m_farPlane = value; }
    }
    public float NearPlane
    {
        get { return m_nearPlane; }
        set { m_nearPlane = value; }
    }

    public float Fov
    {
        get { return m_fov; }
        set { m_fov = value; }
    }

    public Vector[] FovCorners
    {
        get { return m_fovCorners; }
        set { m_fovCorners = value; }
    }

    public Vector Center
    {
        get { return m_center; }
        set { m_center = value; }
    }

    public float SphereRadius
    {
        get { return m_sphereRadius; }
        set { m_sphereRadius = value; }
    }

    #endregion

    /// <summary>
    /// Sets up the camera.
    /// </summary>
    /// <param name="position">Camera position</param>
    /// <param name="lookAt">Direction where camera looks</param>
    /// <param name="up">Direction to up</param>
    public void PositionCamera(Vector position, Vector lookAt, Vector up)
    {
        m_position = position;
        m_lookAt = lookAt;
        m_up = up;
    }

    /// <summary>
    /// Rotate the camera view around the given axis.
    /// </summary>
    public void RotateView(float angle, float x, float y, float z)
    {
        // Rodrigues-style rotation of the view direction lookAt around the axis (x, y, z); the axis
        // is expected to be unit length.
        Vector vNewView = new Vector();

        // Get the view vector
        Vector vView = m_lookAt;

        // Calculate the sine and cosine of the angle once
        float cosTheta = (float)Math.Cos(angle);
        float sinTheta = (float)Math.Sin(angle);
        float oneMinusCos = (1 - cosTheta);

        // Find the new x position for the new rotated point
        vNewView.X = (cosTheta + oneMinusCos * x * x) * vView.X;
        vNewView.X += ((oneMinusCos * x * y) - (z * sinTheta)) * vView.Y;
        vNewView.X += (oneMinusCos * x * z + y * sinTheta) * vView.Z;

        // Find the new y position for the new rotated point
        vNewView.Y = ((1 - cosTheta) * x * y + z * sinTheta) * vView.X;
        vNewView.Y += (cosTheta + oneMinusCos * y * y) * vView.Y;
        vNewView.Y += (oneMinusCos * y * z - x * sinTheta) * vView.Z;

        // Find the new z position for the new rotated point
        vNewView.Z = (oneMinusCos * x * z - y * sinTheta) * vView.X;
        vNewView.Z += (oneMinusCos * y * z + x * sinTheta) * vView.Y;
        vNewView.Z += (cosTheta + oneMinusCos * z * z) * vView.Z;

        // The newly rotated vector is the new view direction of our camera.
        m_lookAt = vNewView;
    }

    /// <summary>
    /// Sets the camera view based on the mouse position.
    /// </summary>
    public void SetViewByMouse()
    {
        int nMidX = m_screenWidth >> 1;
        int nMidY = m_screenHeight >> 1;

        float fAngleY = 0.0f;
        float fAngleZ = 0f;

        int x, y;
        Point cursor = System.Windows.Forms.Cursor.Position;
        x = cursor.X;
        y = cursor.Y;

        if ((x == nMidX) && (y == nMidY))
            return;

        fAngleY = (nMidX - x) / 500.0f;
        fAngleZ = (nMidY - y) / 500.0f;

        // Accumulated pitch is clamped to -1..1 radians; once it is over the limit the vertical
        // rotation is skipped for this call, while the yaw still applies.
        m_currentRotX -= fAngleZ;

        if (m_currentRotX > 1)
            m_currentRotX = 1.0f;
        else if (m_currentRotX < -1)
            m_currentRotX = -1.0f;
        else
        {
            // Get the axis to rotate around the x-axis.
            Vector axis = m_lookAt.Normal(m_up);
            // NormaliseThis divides by the magnitude, so a view parallel to up gives a zero cross
            // product and NaN components.
            axis.NormaliseThis();
            // To find the axis we need to do a cross product
            // Rotate around this axis
            RotateView(fAngleZ, axis.X, axis.Y, axis.Z);
        }

        // Yaw always turns around world Y, so sideways turning does not tilt the horizon.
        RotateView(fAngleY, 0, 1, 0);
    }

    /// <summary>
    /// Implements the strafing of the camera.
    /// Makes a sidewards movement.
    /// </summary>
    public void StrafeCamera(float speed)
    {
        m_position.X += m_strafe.X * speed;
        m_position.Z += m_strafe.Z * speed;
    }

    /// <summary>
    /// Makes a forward/backward movement.
    /// </summary>
    public void MoveCamera(float speed)
    {
        Vector vView = m_lookAt.Normalise();

        m_position.X += vView.X * speed;
        m_position.Y += vView.Y * speed;
        m_position.Z += vView.Z * speed;
    }

    public void CheckForMovement()
    {
    }

    /// <summary>
    /// Updates the camera center and the world view matrix.
    /// </summary>
    public void Update()
    {
        UpdateCenter();
        UpdateProjMatrix();
    }

    private void UpdateCenter()
    {
        // lookAt is the view direction, as PositionCamera takes it.
        Vector direction = m_lookAt.Normalise();
        direction *= m_sphereRadius;

        m_center = m_position + direction;
    }

    /// <summary>
    /// With fov pi/4 and far 18: 18/cos(pi/8) is about 19.48, half is 9.74, and dividing by
    /// cos(pi/8) again gives a radius of about 10.54.
    /// </summary>
    private float CalcSphereRadius()
    {
        if (m_fov < Math.PI / 2)
        {
            float halfFOV = m_fov / 2;
            float temp = m_farPlane / (float)Math.Cos(halfFOV);
            float diagLenght = temp / 2;

            float radius = diagLenght / (float)Math.Cos(halfFOV);

            return radius;
        }
        else
        {
            return m_farPlane;
        }
    }

    /// <summary>
    /// Builds the world space to view space matrix by hand.
    /// </summary>
    private void UpdateProjMatrix()
    {
        // Builds an orthonormal basis; up is recomputed from strafe and view, so it stays
        // perpendicular even if the given up was not.
        Vector vView = m_lookAt.Normalise();
        Vector vStrafe = vView.CrossProd(m_up).Normalise();
        m_strafe = vStrafe;
        // Overwrites m_up, which later rotations then use as their reference.
        m_up = vStrafe.CrossProd(vView);

        // Basis vectors go in columns with translation in row 3, matching the row-vector multiply
        // in Matrix * Vector.
        m_worldView[0, 0] = vStrafe.X;
        m_worldView[1, 0] = vStrafe.Y;
        m_worldView[2, 0] = vStrafe.Z;

        m_worldView[0, 1] = m_up.X;
        m_worldView[1, 1] = m_up.Y;
        m_worldView[2, 1] = m_up.Z;

        m_worldView[0, 2] = vView.X;
        m_worldView[1, 2] = vView.Y;
        m_worldView[2, 2] = vView.Z;

        m_worldView[0, 3] = 0;
        m_worldView[1, 3] = 0;
        m_worldView[2, 3] = 0;
        m_worldView[3, 3] = 1;

        Vector vNegPosition = -m_position;

        // Translation is each axis dotted with -position, so the camera ends up at the view-space
        // origin.
        m_worldView[3, 0] = vStrafe.DotProd(vNegPosition);
        m_worldView[3, 1] = m_up.DotProd(vNegPosition);
        m_worldView[3, 2] = vView.DotProd(vNegPosition);
    }

    /// <summary>
    /// Transforms a coordinate from view space to screen space.
    /// </summary>
    public Vector ViewScreen(Vector objectView)
    {
        // Points behind the camera collapse to (0, 0, 0); a point with Z exactly 0 still divides
        // by zero.
        if (objectView.Z < 0)
            return new Vector(0, 0, 0);

        // Both axes scale by the half width, so pixels stay square on a 4:3 screen; X is
        // subtracted, which mirrors it on screen.
        float x = m_centerWidth - objectView.X / objectView.Z / m_effectiveFOV * m_centerWidth;
        float y = m_centerHeight - objectView.Y / objectView.Z / m_effectiveFOV * m_centerWidth;

        return new Vector(x, y, 0);
    }

    /// <summary>
    /// Transforms a coordinate from view space to screen space.
    /// </summary>
    public bool ViewScreen(Vector[] objectView, ref System.Drawing.PointF[] thisPoint)
    {
        // For wall vertices
        thisPoint[0].X = m_centerWidth - objectView[0].X / objectView[0].Z / m_effectiveFOV * m_centerWidth;
        thisPoint[0].Y = m_centerHeight - objectView[0].Y / objectView[0].Z / m_effectiveFOV * m_centerWidth;

        thisPoint[1].X = m_centerWidth - objectView[1].X / objectView[1].Z / m_effectiveFOV * m_centerWidth;
        thisPoint[1].Y = m_centerHeight - objectView[1].Y / objectView[1].Z / m_effectiveFOV * m_centerWidth;

        thisPoint[2].X = m_centerWidth - objectView[2].X / objectView[2].Z / m_effectiveFOV * m_centerWidth;
        thisPoint[2].Y = m_centerHeight - objectView[2].Y / objectView[2].Z / m_effectiveFOV * m_centerWidth;

        thisPoint[3].X = m_centerWidth - objectView[3].X / objectView[3].Z / m_effectiveFOV * m_centerWidth;
        thisPoint[3].Y = m_centerHeight - objectView[3].Y / objectView[3].Z / m_effectiveFOV * m_centerWidth;

        return true;
    }
}
