/*
 * Wraps one shared System.Random, created once for the class, in static helpers for floats,
 * doubles and ints, and uses its integer Range to shuffle arrays in place. Every call draws from
 * that same generator.
 */
using System;
using UnityEngine;

public class NMRandom {

    public NMRandom() {}

    static System.Random _randomSource = new System.Random();

    public static float Float() {
        return (float)_randomSource.NextDouble();
    }

    public static double Double() {
        return _randomSource.NextDouble();
    }

    public static float Float(float max) {
        return (float)_randomSource.NextDouble() * max;
    }

    public static int Int() {
        return _randomSource.Next();
    }

    public static int Int(int max) {
        return _randomSource.Next() % max;
    }

    public static float Range(float low, float high) {
        return low + (high - low) * (float)_randomSource.NextDouble();
    }

    /// <summary>
    /// The result runs from low to high - 1. For Range(2, 5), Next() % 3 adds 0, 1 or 2 to 2.
    /// </summary>
    public static int Range(int low, int high) {
        return low + _randomSource.Next()  % (high - low);
    }

    public static float Neg() {
        return Range(-1.0f, 1.0f);
    }

}

public static class ArrayExtensions
{
    public static void Shuffle<T>(this T[] items) where T: class
    {
        var divider = items.Length;
        // Each position i swaps with a random index from i to the end, so a position is settled
        // once the loop passes it.
        for( int i = 0; i < divider; i++ )
        {
            var sourceIndex = i;
            var destIndex = NMRandom.Range(i, divider);
            var t = items[sourceIndex];
            items[sourceIndex] = items[destIndex];
            items[destIndex] = t;
        }
    }
}
