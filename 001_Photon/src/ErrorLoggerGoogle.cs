/*
 * Registers HandleLog through LogCallbackHandler when enabled. For asserts, errors and exceptions,
 * HandleLog strips double quotes, newlines and parentheses from local copies of the message and
 * stack trace.
 */
using System;
using UnityEngine;

public class ErrorLoggerGoogle : MonoBehaviour
{
	private void OnEnable()
	{
		LogCallbackHandler.RegisterLogCallback(new Application.LogCallback(this.HandleLog));
	}

	private void OnDisable()
	{
	}

	private void HandleLog(string logString, string stackTrace, LogType type)
	{
		// Warnings and plain log messages are left untouched.
		if (type == LogType.Assert || type == LogType.Error || type == LogType.Exception)
		{
			logString = logString.Replace("\"", string.Empty);
			stackTrace = stackTrace.Replace("\"", string.Empty);
			logString = logString.Replace("\n", string.Empty);
			stackTrace = stackTrace.Replace("\n", string.Empty);
			logString = logString.Replace("(", string.Empty);
			logString = logString.Replace(")", string.Empty);
			stackTrace = stackTrace.Replace("(", string.Empty);
			stackTrace = stackTrace.Replace(")", string.Empty);
		}
	}
}
