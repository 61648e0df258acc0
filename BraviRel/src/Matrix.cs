/*
 * Square float matrix of any size, addressed as [row, column]. Addition, subtraction and products
 * take their size from the left operand, so a smaller right operand throws
 * IndexOutOfRangeException. A Vector is multiplied as a row vector by a 4 by 4 matrix, which puts
 * translation in row 3, as Camera builds its world-view matrix.
 */
using System;

[Serializable]
public class Matrix
{
    private float[,] m_matrix;
    private int m_length;

    public Matrix(int noRows)
    {
        m_length = noRows;
        // New float arrays start at zero, so a fresh matrix is all zeros until Identity or the
        // indexer sets it.
        m_matrix = new float[m_length, m_length];
    }

    public Matrix(float[,] Mat)
    {
        // Cloned so later edits to the caller's array don't reach this matrix. Only the row count
        // is kept as the size.
        m_matrix = (float[,])Mat.Clone();
        m_length = m_matrix.GetLength(0);
    }

    public float this[int Row, int Col]
    {
        get
        {
            return m_matrix[Row, Col];
        }
        set
        {
            m_matrix[Row, Col] = value;
        }
    }

    /// <summary>
    /// Generates the idendity.
    /// </summary>
    public void Identity()
    {
        for (int i = 0; i < m_length; i++)
        {
            for (int j = 0; j < m_length; j++)
            {
                if (i == j)
                    m_matrix[i, j] = 1.0f;
                else m_matrix[i, j] = 0.0f;
            }
        }
    }

    public static Matrix operator +(Matrix m1, Matrix m2)
    {
        Matrix m3 = new Matrix(m1.m_length);
        for (int i = 0; i < m1.m_length; i++)
        {
            for (int j = 0; j < m1.m_length; j++)
            {
                m3[i, j] = m1[i, j] + m2[i, j];
            }
        }

        return m3;
    }

    public static Matrix operator -(Matrix m1, Matrix m2)
    {
        Matrix m3 = new Matrix(m1.m_length);
        for (int i = 0; i < m1.m_length; i++)
        {
            for (int j = 0; j < m1.m_length; j++)
            {
                m3[i, j] = m1[i, j] - m2[i, j];
            }
        }

        return m3;
    }

    /// <summary>
    /// Standard product: m3[i, j] sums m1[i, k] * m2[k, j] over k.
    /// </summary>
    public static Matrix operator *(Matrix m1, Matrix m2)
    {
        Matrix m3 = new Matrix(m1.m_length);
        for (int i = 0; i < m1.m_length; i++)
        {
            for (int j = 0; j < m1.m_length; j++)
            {
                float sum = 0.0f;
                for (int k = 0; k < m1.m_length; k++)
                {
                    sum += m1[i, k] * m2[k, j];
                }
                m3[i, j] = sum;
            }
        }

        return m3;
    }

    public static Vector operator *(Matrix m1, Vector v1)
    {
        Vector v2 = new Vector();

        // The vector is a row times the matrix, so row 3 is scaled by W. For W = 1 and row 3 = (5,
        // 0, 0, 1), X gains 5.
        v2.X = v1.X * m1[0, 0] + v1.Y * m1[1, 0] + v1.Z * m1[2, 0] + v1.W * m1[3, 0];
        v2.Y = v1.X * m1[0, 1] + v1.Y * m1[1, 1] + v1.Z * m1[2, 1] + v1.W * m1[3, 1];
        v2.Z = v1.X * m1[0, 2] + v1.Y * m1[1, 2] + v1.Z * m1[2, 2] + v1.W * m1[3, 2];
        v2.W = v1.X * m1[0, 3] + v1.Y * m1[1, 3] + v1.Z * m1[2, 3] + v1.W * m1[3, 3];

        return v2;
    }
}
