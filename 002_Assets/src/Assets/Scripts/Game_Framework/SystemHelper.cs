using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Small helpers for delegates, lists and strings.
/// </summary>
public static class SystemHelper
{
    /// <summary>
    /// Invokes the action if there is one (an event without subscribers is null).
    /// </summary>
    public static void Run(Action action)
    {
        if (action != null)
        {
            action();
        }
    }

    public static void Run<T>(Action<T> action, T argument)
    {
        if (action != null)
        {
            action(argument);
        }
    }

    public static void Run<T1, T2>(Action<T1, T2> action, T1 argument1, T2 argument2)
    {
        if (action != null)
        {
            action(argument1, argument2);
        }
    }

    /// <summary>
    /// Shuffles the list in place (Fisher-Yates), with the engine's random numbers.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T value = list[i];
            list[i] = list[j];
            list[j] = value;
        }
    }

    public static string StringJoin(string separator, IEnumerable<string> values)
    {
        return string.Join(separator, values.ToArray());
    }

    public static string ReverseString(string value)
    {
        var builder = new StringBuilder(value.Length);
        for (int i = value.Length - 1; i >= 0; i--)
        {
            builder.Append(value[i]);
        }
        return builder.ToString();
    }

    /// <summary>
    /// Splits a text into its lines, whatever the line ends (\r\n, \n or \r).
    /// </summary>
    public static string[] SplitNewLines(this string value)
    {
        return value.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
    }
}
