/*
 * Hands out one LoggerWrapper per project name, each owning an OLogger, and forwards logging calls
 * to it. The string WriteLine overloads add one to the logger's stack counter before forwarding,
 * so the caller's frame is reported rather than the wrapper's.
 */
using System;
using System.Collections.Specialized;

namespace DortaVo {
    /// <summary>
    /// Name-keyed store behind GetInstance; the indexer returns null for names not yet added.
    /// </summary>
    internal class LoggerWrapperMap : NameObjectCollectionBase {
		// Constructor
		public LoggerWrapperMap() : base () {
        }

        public LoggerWrapper this[string key] {
            get {
                return BaseGet(key) as LoggerWrapper;
            }
            set {
                BaseSet(key, value);
            }
        }

        public void Add(string key, Object value) {
            BaseAdd(key, value);
        }

        public void Remove(string key) {
            BaseRemove(key);
        }

        public void Clear() {
            BaseClear();
        }
    }

    public sealed class LoggerWrapper {
        private static Object syncRoot = new Object();
	    private static LoggerWrapperMap list = new LoggerWrapperMap();   // collection of LoggerWrappers

        private OLogger logger;

        // Constructor
	    private LoggerWrapper(string ProjectName, bool forceDebug = false) {
            this.logger = new OLogger(ProjectName, forceDebug);
		}

        public static LoggerWrapper GetInstance(string ProjectName, bool forceDebug = false) {
            // Double-checked: the unlocked read skips locking once the name exists, and the
            // recheck under syncRoot stops two threads from both adding one. forceDebug only
            // matters on the first call for a name.
            if (list[ProjectName] == null) {
                lock(syncRoot) {
                    if (list[ProjectName] == null)
                        list.Add(ProjectName, new LoggerWrapper(ProjectName, forceDebug));
                }
            }
            return list[ProjectName];
        }

        /// <summary>
        /// Takes the limit in thousands of bytes; OLogger.LogSize scales and clamps it.
        /// </summary>
        public void SizeLimit(long limit) {
            logger.LogSize = limit;
        }

        public void IncrementStackCount() {
            logger.StackFrame++;
        }
        public void DecrementStackCount() {
            logger.StackFrame--;
        }
        public void WriteLine(string s) {
            this.IncrementStackCount();
            logger.WriteLine(s);
        }

        public void WriteLine(string s, LogLevels level) {
            this.IncrementStackCount();
            logger.WriteLine(s, level);
        }
        /// <summary>
        /// No counter change here, because the exception overload reads no stack frames.
        /// </summary>
        public void WriteLine(Exception ex) {
            logger.WriteLine(ex);
        }

        public void FlushToLog() {
            logger.FlushToLog();
        }
        
        public void Close() {
            logger.Close();
        }
    }
}
