/*
 * Listener contract that receives each log message, its stack trace and its LogType.
 */
using UnityEngine;

public interface ILogOutputListener {
	void OnLog(string condition, string stackTrace, LogType type);
}
