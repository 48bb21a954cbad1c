/*
 * Serializable pair of integer bounds, with a random pick between them.
 */
using UnityEngine;
using System;

[Serializable]
public struct QMinMaxInt
{
    public int min;
    public int max;

    public QMinMaxInt(int min, int max)
    {
        this.min = min;
        this.max = max;
    }

    /// <summary>
    /// Casting truncates toward zero, so 2.9 becomes 2 and -1.5 becomes -1.
    /// </summary>
    public QMinMaxInt(float min, float max)
    {
        this.min = ((int)min);
        this.max = ((int)max);
    }

    public void Set(int min, int max)
    {
        this.min = min;
        this.max = max;
    }

    public static QMinMaxInt zero { get { return new QMinMaxInt(0, 0); } }

    public static QMinMaxInt nil { get { return new QMinMaxInt(-9999, -9999); } }

    public int GetRandomValue()
    {
        // Unity's integer Range excludes max, so (1,4) yields 1, 2 or 3; when min equals max it
        // returns min.
        return UnityEngine.Random.Range(min, max);
    }
    public override string ToString()
    {
        return "(" + min + "," + max + ")";
    }

}
