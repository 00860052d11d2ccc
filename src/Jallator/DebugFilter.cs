using System;
using UnityEngine;
namespace Jallator
{
	/// <summary>
	/// A debugger object allowing better control of unity debugging through script. Use LogError,LogWarning and LogInfo logging this supports filtering and prefix strings
	/// to prefix your log messages with.
	/// </summary>
	public class DebugFilter
	{
		/// <summary>
		/// This filter works in a heirachy, allow error = 0, allow warn = 1 and allow info = 2.
		/// setting a higher error level will allow all lower levels warning and error, as expected.
		/// </summary>
		public enum FilterLevel
		{
			/// <summary>
		   /// Error trace level
		   /// </summary>
			Error,
			/// <summary>
			/// Warning trace level
			/// </summary>
			Warn,
			/// <summary>
			/// Information trace level
			/// </summary>
			Info
		}

		/// <summary>
		/// Stored as an int so a log call is a single numeric compare: 0 errors, 1 adds warnings, 2
		/// adds info.
		/// </summary>
		private int level;

		private string prefix;

		/// <summary>
		/// Default constructor, create a trace object version that can be used to control debugging.
		/// </summary>
		/// <param name="level">Debug level for this debugger instance</param>
		public DebugFilter(DebugFilter.FilterLevel level)
		{
			// Prefix stays null here; string concatenation treats null as empty, so messages then
			// begin with a space.
			this.level = (int)level;
		}

		/// <summary>
		/// Optional constructor, create a trace object version that can be used to control debugging with a "Prefix" string 
		/// prepended to all log messages.
		/// </summary>
		/// <param name="level">Debug level for this debugger instance</param>
		/// <param name="prefix">String prepended to all log messages</param>
		public DebugFilter(DebugFilter.FilterLevel level, string prefix)
		{
			this.level = (int)level;
			this.prefix = prefix;
		}

		/// <summary>
		/// UnityEngine.Log if this debugger has FilterLevel.Info
		/// </summary>
		/// <param name="msg">Message</param>
		public void LogInfo(object msg)
		{
			// Info messages pass only at level Info.
			if (this.level >= (int)DebugFilter.FilterLevel.Info)
			{
				UnityEngine.Debug.Log(this.prefix + " " + msg);
			}
		}

		/// <summary>
		///  UnityEngine.LogWarning if this debugger has FilterLevel.Warn
		/// </summary>
		/// <param name="msg">Message</param>
		public void LogWarning(object msg)
		{
			// Warn and Info both pass; Error suppresses warnings.
			if (this.level >= (int)DebugFilter.FilterLevel.Warn)
			{
				UnityEngine.Debug.LogWarning(this.prefix + " " + msg);
			}
		}

		/// <summary>
		///  UnityEngine.LogError if this debugger has FilterLevel.Error
		/// </summary>
		/// <param name="msg"></param>
		public void LogError(object msg)
		{
			// The level is never below Error, so errors are always logged whatever the filter.
			if (this.level >= (int)DebugFilter.FilterLevel.Error)
			{
				UnityEngine.Debug.LogError(this.prefix + " " + msg);
			}
		}
	}
}
