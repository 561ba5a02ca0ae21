/*
 * Filters log messages by a per-category severity threshold and sends the ones that pass to
 * Unity's console, prefixed with realtime, network time and category. The static constructor fills
 * a name array and a threshold array, both indexed by a LogCategory's integer value. Log,
 * LogWarning and LogError all route through LogAdvanced.
 */
using UnityEngine;
using System;

public static class DebugWrapper
{
  /// <summary>
  /// Lower values are more severe; a message passes when its level is at or below its category's
  /// threshold.
  /// </summary>
  public enum LogLevel : byte
  {
    AssertEditorOnly = 0,
    Assert = 1,

    ErrorEditorOnly = 2,
    Error = 3,

    WarningEditorOnly = 4,
    Warning = 5,

    InfoEditorOnly = 6,
    Info = 7,

    Off = 8
  }

  public static IGetNetworkTimeInterface getNetworkTimeMethod;

  public enum LogCategory
  {
    Uncategorized = 0,
    Network = 1,
    Players = 2,
    GameMode = 3,
    Pooling = 4,
    Spawning = 5,
    MiscDebugging = 6,
  }

  static DebugWrapper()
  {

    if (logCategoryNames == null)
    {
      logCategoryNames = Enum.GetNames(typeof(LogCategory));
    }

    categoryLogLevel = new LogLevel[logCategoryNames.Length];
    for (int i = 0; i < logCategoryNames.Length; i++)
    {
      // Uncategorized gets Info and every other category gets Error; for example, a Warning (5)
      // sent to Network is dropped because 5 > 3.
      categoryLogLevel[i] = i == 0 ? LogLevel.Info : LogLevel.Error;
    }
  }

  /// <summary>
  /// Format is [FormattedMessage as String] Realtime: [Time realtimeSinceStartup], NetworkTime: [getNetworkTimeMethod.time], Category: [category]
  /// </summary>
  public static string logFormat = "{3}\nRealtime: {0, 7}    NetworkTime: {1,10}    Category: {2}";

  public static string ToStringCached(this LogCategory property)
  {
    // Indexes the name array cached at startup, so an integer outside the enum's range throws.
    return logCategoryNames[(int)property];
  }


  private static LogLevel GetLogLevel(LogCategory category)
  {
    return categoryLogLevel[(int)category];
  }
  private static LogLevel[] categoryLogLevel;

  private static string[] logCategoryNames;

  public static void LogAdvanced(string a, LogLevel logLevel = LogLevel.Info, LogCategory category = LogCategory.Uncategorized, UnityEngine.Object context = null)
  {
    // These three editor-only levels are discarded before any formatting happens.
    if (logLevel == LogLevel.ErrorEditorOnly
      || logLevel == LogLevel.InfoEditorOnly
      || logLevel == LogLevel.WarningEditorOnly)
    {
      return;
    }
    if (logLevel > GetLogLevel(category))
    {
      return;
    }


    // Realtime is rounded to three decimals, network time falls back to 0 when no provider is set,
    // and Uncategorized gets an empty category label.
    a = String.Format(logFormat, System.Math.Round(Time.realtimeSinceStartup, 3), getNetworkTimeMethod != null ? getNetworkTimeMethod.time : 0d, category == LogCategory.Uncategorized ? "" : ToStringCached(category), a);

    if (logLevel == LogLevel.Info)
    {
      Debug.Log(a, context);
    }
    else if (logLevel == LogLevel.Warning)
    {
      Debug.LogWarning(a, context);
    }
    else if (logLevel == LogLevel.Error)
    {
      Debug.LogError(a, context);
    }
  }

  public static void Log(string a)
  {
    LogAdvanced(a);
  }
  public static void LogWarning(string a)
  {
    LogAdvanced(a, LogLevel.Warning);
  }
  public static void LogError(string a)
  {
    LogAdvanced(a, LogLevel.Error);
  }
  
  /// <summary>
  /// Implementations supply the network time printed in each message.
  /// </summary>
  public interface IGetNetworkTimeInterface{
    double time {
      get;
    }
  }
  
}
