using System;
using System.Drawing;

/// <summary>
/// W defaults to 1, so the vector is a point and the translation row of a Matrix applies to it.
/// </summary>
[Serializable]
public class Vector
{
    // 3/4 Dimensional
    private float fX;
    private float fY;
    private float fZ;
    private float fW;

    #region Constructors

    public Vector()
    {
        fX = 0.0f;
        fY = 0.0f;
        fZ = 0.0f;
        fW = 1.0f;
    }

    /// <summary>
    /// Initializes the vector
    /// </summary>
    /// <param name="x">x coordinate of the vector</param>
    /// <param name="y">y coordinate of the vector</param>
    /// <param name="z">z coordinate of the vector</param>
    public Vector(float x, float y, float z)
    {
        fX = x;
        fY = y;
        fZ = z;
        fW = 1.0f;
    }

    #endregion

    #region Properties

    public float X
    {
        get { return fX; }
        set { fX = value; }
    }

    public float Y
    {
        get { return fY; }
        set { fY = value; }
    }

    public float Z
    {
        get { return fZ; }
        set { fZ = value; }
    }

    public float W
    {
        get { return fW; }
        set { fW = value; }
    }

    #endregion

    #region Operator functions

    /// <summary>
    /// convinient operator overload allowing a pythonic comparison
    /// </summary>
    public static bool operator ==(Vector v1, Vector v2)
    {
        if ((object)v1 == null || (object)v2 == null) return (object)v1 == (object)v2;
        return v1.X == v2.X && v1.Y == v2.Y && v1.Z == v2.Z;
    }

    /// <summary>
    /// convinient operator overload allowing a pythonic comparison
    /// </summary>
    public static bool operator !=(Vector v1, Vector v2)
    {
        if ((object)v1 == null || (object)v2 == null) return (object)v1 != (object)v2;
        return v1.X != v2.X || v1.Y != v2.Y || v1.Z != v2.Z;
    }

    public static Vector operator +(Vector v1, Vector v2)
    {
        return new Vector(v1.X + v2.X, v1.Y + v2.Y, v1.Z + v2.Z);
    }

    public static Vector operator -(Vector v1, Vector v2)
    {
        return new Vector(v1.X - v2.X, v1.Y - v2.Y, v1.Z - v2.Z);
    }

    public static Vector operator -(Vector v1)
    {
        return new Vector(-v1.X, -v1.Y, -v1.Z);
    }

    public static Vector operator *(Vector v1, float fTimes)
    {
        return new Vector(v1.X * fTimes, v1.Y * fTimes, v1.Z * fTimes);
    }

    public static Vector operator *(float fTimes, Vector v1)
    {
        return new Vector(v1.X * fTimes, v1.Y * fTimes, v1.Z * fTimes);
    }

    public static Vector operator /(Vector v1, float fTimes)
    {
        return new Vector(v1.X / fTimes, v1.Y / fTimes, v1.Z / fTimes);
    }

    /// <summary>
    /// Divides the vector's components by the scalar, same as vector / scalar, not scalar /
    /// component.
    /// </summary>
    public static Vector operator /(float fTimes, Vector v1)
    {
        return new Vector(v1.X / fTimes, v1.Y / fTimes, v1.Z / fTimes);
    }

    #endregion

    #region Vector functions

    public float Magnitude()
    {
        return (float)Math.Sqrt(fX * fX + fY * fY + fZ * fZ);
    }

    /// <summary>
    /// Normalises the vector.
    /// </summary>
    /// <returns>Normalised vector.</returns>
    public Vector Normalise()
    {
        // A zero vector returns zero instead of NaN from a division by zero.
        if (fX == 0 && fY == 0 && fZ == 0)
            return new Vector(0, 0, 0);

        float magnitude = Magnitude();

        return new Vector(fX / magnitude, fY / magnitude, fZ / magnitude);
    }

    /// <summary>
    /// No zero check, unlike Normalise: a zero vector becomes NaN in place.
    /// </summary>
    public void NormaliseThis()
    {
        float magnitude = Magnitude();

        fX = fX / magnitude;
        fY = fY / magnitude;
        fZ = fZ / magnitude;
    }

    /// <summary>
    /// Computes the DotProduct of the vector.
    /// </summary>
    public float DotProd(Vector v2)
    {
        return (fX * v2.X + fY * v2.Y + fZ * v2.Z);
        // Formula for dot product: v0 = (x0,y0,z0) v1 = (x1,y1,z1) result = x0x1 + y0y1 + z0z1
    }

    /// <summary>
    /// Angle between two vectors.
    /// </summary>
    public float AngleBetween(Vector v2)
    {
        float m1, m2;
        // Work out the magnitude of the first vector using Pythagoras
        m1 = Magnitude();

        // Work out the magnitude of the second vector
        m2 = v2.Magnitude();

        // A zero vector has no direction, so, as in Normalise, it gives zero instead of NaN.
        if (m1 == 0 || m2 == 0)
            return 0;

        // Calculate the dot product of the two vectors using the Dot Product formula. Divide the result by the combined magnitudes
        // Acos function returns the angle in radians; rounding can take the ratio just past 1 or -1,
        // where Acos gives NaN, so it is held to that range.
        return (float)Math.Acos(Math.Max(-1, Math.Min(1, (fX * v2.X + fY * v2.Y + fZ * v2.Z) / (m1 * m2))));
    }

    /// <summary>
    /// Compute the normal of two vectors.
    /// </summary>
    public Vector Normal(Vector v2)
    {
        return new Vector((fY * v2.Z - fZ * v2.Y), (fZ * v2.X - fX * v2.Z), (fX * v2.Y - fY * v2.X));
    }

    /// <summary>
    /// Alternate name for Normal.
    /// </summary>
    public Vector CrossProd(Vector v2)
    {
        return Normal(v2);
    }

    #endregion

    #region Convertions

    /// <summary>
    /// Casting to int truncates toward zero, so 3.9 becomes 3 and -0.5 becomes 0.
    /// </summary>
    public System.Drawing.Point To2DPointFromXY()
    {
        return new System.Drawing.Point((int)X, (int)Y);
    }

    public void Print()
    {
        Console.WriteLine("X: " + fX);
        Console.WriteLine("Y: " + fY);
        Console.WriteLine("Z: " + fZ);
        Console.WriteLine("W: " + fW);
    }

    #endregion
}
