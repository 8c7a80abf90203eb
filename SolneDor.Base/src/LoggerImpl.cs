using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace SolneDor.Base
{
	/// <summary>
	/// Internal implementation of the ILogger interface.
	/// It translates incoming calls to format entries of a message and method as required.
	/// </summary>
	internal class LoggerImpl : ILogger
	{
		#region public
		[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public static extern void OutputDebugString(string message);
		#endregion

		#region internal
		/// <summary>
		/// Initializes a new instance of the LoggerImpl class.
		/// </summary>
		/// <param name="nativeLoggerName">The name to use in log entries.</param>
		/// <param name="nativeLogger">The native/internal logger to handle calls from this instance.</param>
		internal LoggerImpl(string nativeLoggerName, INativeLogger nativeLogger)
		{
			this._nativeLoggerName = nativeLoggerName;
			this._nativeLogger = nativeLogger;
		}
		#endregion

		#region private methods
		/// <summary>
		/// Creates a prefix (for a full message) that contains the given method name and the invariant logger name.
		/// </summary>
		/// <param name="method">The name of the calling method.</param>
		/// <returns>A prefix string that start with [.</returns>
		private string CreateMessagePrefix(string method)
		{
			StringBuilder stringBuilder = new StringBuilder();

			// '['
			stringBuilder.Append('[');
			// logger name
			stringBuilder.Append(this._nativeLoggerName);
			// '.'
			stringBuilder.Append('.');
			// method
			stringBuilder.Append(method);
			// "] "
			stringBuilder.Append("] ");

			// return
			string messagePrefix = stringBuilder.ToString();
			return messagePrefix;
		}

		/// <summary>
		/// Creates a prefix (for a full message) that contains the given method name and instance name and the invariant logger name.
		/// </summary>
		/// <param name="method">The name of the calling method.</param>
		/// <param name="name">The custom name of the object instance that calls, ID, name or something else the best describes which instance of the object calls.</param>
		/// <returns>A prefix string that start with [.</returns>
		private string CreateMessagePrefix(string method, string name)
		{
			StringBuilder stringBuilder = new StringBuilder();

			// '['
			stringBuilder.Append('[');
			// logger name
			stringBuilder.Append(this._nativeLoggerName);
			// '.'
			stringBuilder.Append('.');
			// method
			stringBuilder.Append(method);
			// ']'
			stringBuilder.Append(']');
			// '<'
			stringBuilder.Append('<');
			// name
			stringBuilder.Append(name);
			// '>'
			stringBuilder.Append('>');
			// ' '
			stringBuilder.Append(' ');

			// return
			string messagePrefix = stringBuilder.ToString();
			return messagePrefix;
		}
		#endregion

		#region fields
		/// <summary>
		/// The name for use in log entries by this instance.
		/// </summary>
		private string _nativeLoggerName;

		/// <summary>
		/// The native/internal logger to handle calls from this instance.
		/// </summary>
		private INativeLogger _nativeLogger;


		#endregion

		#region ILogger Members

		public bool IsDebugEnabled()
		{
			return this._nativeLogger.IsDebugEnabled();
		}

		public void Debug(string method, string message)
		{
			string entry = CreateMessagePrefix(method) + message;
			this._nativeLogger.Debug(entry);
		}

		public void Debug(string method, string name, string message)
		{
			string entry = CreateMessagePrefix(method, name) + message;
			this._nativeLogger.Debug(entry);
		}


		public bool IsInfoEnabled()
		{
			return this._nativeLogger.IsInfoEnabled();
		}

		public void Info(string method, string message)
		{
			string entry = CreateMessagePrefix(method) + message;
			this._nativeLogger.Info(entry);
		}

		public void Info(string method, string name, string message)
		{

			string entry = CreateMessagePrefix(method, name) + message;
			this._nativeLogger.Info(entry);
		}


		public bool IsWarnEnabled()
		{
			return this._nativeLogger.IsWarnEnabled();
		}

		public void Warn(string method, string message)
		{
			string entry = CreateMessagePrefix(method) + message;
			this._nativeLogger.Warn(entry);
		}

		public void Warn(string method, string name, string message)
		{

			string entry = CreateMessagePrefix(method, name) + message;
			this._nativeLogger.Warn(entry);
		}


		public bool IsErrorEnabled()
		{
			return this._nativeLogger.IsErrorEnabled();
		}

		public void Error(string method, string message)
		{
			string entry = CreateMessagePrefix(method) + message;
			this._nativeLogger.Error(entry);
		}

		public void Error(string method, string name, string message)
		{

			string entry = CreateMessagePrefix(method, name) + message;
			this._nativeLogger.Error(entry);
		}

		#endregion
	}
}
