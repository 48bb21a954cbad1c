using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A grid position (column x, row y).
/// </summary>
[Serializable]
public struct IntVector2
{
    public int x;
    public int y;

    public IntVector2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public IntVector2(float x, float y)
    {
        // Casting truncates toward zero: 2.9 becomes 2.
        this.x = ((int)x);
        this.y = ((int)y);
    }

    public void Set(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static IntVector2 zero { get { return new IntVector2(0, 0); } }

    /// <summary>
    /// Stands for "no position".
    /// </summary>
    public static IntVector2 nil { get { return new IntVector2(-9999, -9999); } }

    #region Distances

    /// <summary>
    /// Straight line distance in cells.
    /// </summary>
    public float GetDistanceFrom(IntVector2 other)
    {
        int dx = x - other.x;
        int dy = y - other.y;
        return Mathf.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// Manhattan distance: the column and row differences added up.
    /// </summary>
    public int GetSummedDistanceFrom(IntVector2 other)
    {
        return Math.Abs(x - other.x) + Math.Abs(y - other.y);
    }

    /// <summary>
    /// Of the points origin + offset, the one nearest to from; nil when there are no offsets.
    /// </summary>
    public static IntVector2 GetNearestPoint(IntVector2 from, IntVector2 origin, List<IntVector2> offsets)
    {
        IntVector2 nearest = nil;
        float nearestDistance = float.MaxValue;
        for (int i = 0; i < offsets.Count; ++i)
        {
            IntVector2 point = origin + offsets[i];
            float distance = point.GetDistanceFrom(from);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = point;
            }
        }
        return nearest;
    }

    #endregion

    #region Operators

    public static IntVector2 operator +(IntVector2 a, IntVector2 b)
    {
        return new IntVector2(a.x + b.x, a.y + b.y);
    }

    public static IntVector2 operator -(IntVector2 a, IntVector2 b)
    {
        return new IntVector2(a.x - b.x, a.y - b.y);
    }

    /// <summary>
    /// Truncates toward zero: (8,12) * 0.5 is (4,6), (3,5) * 0.5 is (1,2).
    /// </summary>
    public static IntVector2 operator *(IntVector2 a, float f)
    {
        return new IntVector2(a.x * f, a.y * f);
    }

    public static bool operator ==(IntVector2 a, IntVector2 b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(IntVector2 a, IntVector2 b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is IntVector2 && this == (IntVector2)obj;
    }

    public override int GetHashCode()
    {
        return x * 73856093 ^ y * 19349663;
    }

    #endregion

    public override string ToString()
    {
        return "(" + x + "," + y + ")";
    }
}
