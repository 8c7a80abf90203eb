/*
 * Declares two logging contracts with debug, info, warn and error levels, each paired with an
 * enabled check, plus retrieval of logged events as strings. Logger messages also carry a method
 * name and optionally a name; EnableTrace exists only on Logger.
 */
using System.Collections.Generic;
using log4net;
using log4net.Repository.Hierarchy;
using log4net.Appender;
using log4net.Layout;
using log4net.Util;
using SolneDor.Base.Configuration;

namespace SolneDor.Base
{
	public interface Logger
	{
		bool IsDebugEnabled();
		void Debug(string method, string message);
		void Debug(string method, string name, string message);

		bool IsInfoEnabled();
		void Info(string method, string message);
		void Info(string method, string name, string message);

		bool IsWarnEnabled();
		void Warn(string method, string message);
		void Warn(string method, string name, string message);

		bool IsErrorEnabled();
		void Error(string method, string message);
		void Error(string method, string name, string message);

		List<string> GetLogEventsAsString(int number);
		void EnableTrace(bool enable);
	}

	/// <summary>
	/// Same levels as Logger, but messages carry no method or name context.
	/// </summary>
	public interface NativeLogger
	{
		bool IsDebugEnabled();
		void Debug(string message);

		bool IsInfoEnabled();
		void Info(string message);

		bool IsWarnEnabled();
		void Warn(string message);

		bool IsErrorEnabled();
		void Error(string message);

		List<string> GetLogEventsAsString(int number);
	}
}
