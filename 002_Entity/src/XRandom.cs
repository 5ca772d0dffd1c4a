using System;

/// <summary>
/// Upper bounds are inclusive: Rand(a) spans 1..a and Rand(a, b) spans a..b.
/// </summary>
public static class XRandom
{
    public static int Rand()
    {
        lock (ra) { return ra.Next(0, 10); }
    }
    public static int Rand(int a)
    {
        lock (ra) { return ra.Next(1, a + 1); }
    }
    public static int Rand(int a, int b)
    {
        lock (ra) { return ra.Next(a, b + 1); }
    }

    /// <summary>
    /// Nine digits in three zero-padded groups of 000-999, e.g. "007042913".
    /// </summary>
    public static string LongIndex()
    {
        return string.Format("{0:D3}", Rand(1000) - 1) + string.Format("{0:D3}", Rand(1000) - 1) + string.Format("{0:D3}",
        Rand(1000) - 1);
    }
    // Random is not thread-safe: every use of it is under lock (ra).
    static Random ra = new Random();
}
