/*
 * Times a single tagged section with one shared stopwatch. A new Begin overwrites the previous
 * tag, End reads the time without stopping the clock, and EndPrint posts the result to Messager.
 */
using System.Diagnostics;

public static class Profiler
{
    private static readonly Stopwatch Stopwatch = new Stopwatch();

    private static string tag;

    public static void Begin(string tag)
    {
        Profiler.tag = tag;

        Stopwatch.Reset();
        Stopwatch.Start();
    }

    public static long End()
    {
        return Stopwatch.ElapsedMilliseconds;
    }

    public static void EndPrint()
    {
        Messager.Instance.Add("PROFILER: " + tag + " - " + End() + "ms", 60.0f);
    }
}
