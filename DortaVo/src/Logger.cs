/*
 * Buffers debug log lines for a named project in memory and appends them to a text file beside the
 * entry assembly, but only when debug mode is forced or a debug.mode file exists there. The
 * constructor reads the level from that file through InitLog and puts a header in a memory buffer.
 * WriteLine builds each entry from the calling stack frame, file name, line number and timestamp,
 * then hands it to WriteLog, which appends UTF-16 bytes to the buffer. Nothing reaches disk until
 * FlushToLog, which first trims an oversized file to its last 100 lines. One lock, shared across
 * instances, guards the work.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Reflection;

namespace DortaVo {
    /// <summary>
    /// Numeric order matters: WriteLine files a message only when its level is at or below the
    /// configured Level, so higher values mean more detail.
    /// </summary>
    public enum LogLevels {
        LOGGER_INFO = 0,
        LOGGER_VERBOSE = 1,
        LOGGER_DEBUG = 2,
        LOGGER_PROCESS = 3
    }

    public class OLogger
    {
        /// <summary>
        /// Index, into the StackTrace taken in WriteLine(string, LogLevels), of the frame reported
        /// as the caller; each forwarding layer adds one and WriteLine resets it to 0 after each
        /// entry.
        /// </summary>
        private int stackFrame;
        public int StackFrame {
            get {
                int sf;
                lock (theLock)
                    sf = stackFrame;

                return sf;
            }
            set { lock (theLock) stackFrame = value; }
        }
        /// <summary>
        /// Size in bytes above which FlushToLog trims the file; it starts at 10 MiB and LogSize
        /// keeps it between _MinLimit and _MaxLimit.
        /// </summary>
        private long Limit = 1024 * 1024 * 10;
        private const long _MaxLimit = 20 * 1024 * 1024;
        private const long _MinLimit = 100 * 1024;
        public long LogSize {
            get {
                long limit;
                lock (theLock)
                    limit = this.Limit;

                return limit;
            }
            set {
                lock (theLock) {
                    // Input is taken in thousands of bytes and then clamped: 5000 gives 5,000,000;
                    // 50 gives 50,000, raised to 102,400; 30000 gives 30,000,000, lowered to
                    // 20,971,520.
                    value *= 1000;
                    if (value > _MaxLimit)
                        Limit = _MaxLimit;
                    else if (value < _MinLimit)
                        Limit = _MinLimit;
                    else
                        Limit = value;
                }
            }
        }
                                
        /// <summary>
        /// Static, so every OLogger instance serializes on the same monitor; methods that call each
        /// other while holding it re-enter it on the same thread.
        /// </summary>
        private static Object theLock = new Object();

        /// <summary>
        /// Scratch holder for encoded bytes, reused by InitLog and WriteLog.
        /// </summary>
        private byte[] byteString;
        private string exePath;
        /// <summary>
        /// Set by InitLog to the project name plus .txt inside exePath.
        /// </summary>
        private string filePath;
        private string Project;
        /// <summary>
        /// False unless forced or debug.mode exists; while false every public method returns
        /// without doing anything.
        /// </summary>
        private bool DebugMode;
        /// <summary>
        /// True only after InitLog succeeds; WriteLog drops entries until then.
        /// </summary>
        private bool IsInited;
        private LogLevels Level = LogLevels.LOGGER_DEBUG;
        /// <summary>
        /// Pending log text as UTF-16 bytes, appended by WriteLog and emptied by FlushToLog.
        /// </summary>
        private MemoryStream streamMemory;
        private UnicodeEncoding uniEncode;

        public OLogger(string project, bool forceDebug = false) {
            try {
                Assembly appAssembly;

                lock (theLock) {
                    // GetEntryAssembly can return null, for example when the process was not
                    // started from a managed executable, so this library's assembly is used to
                    // locate the directory instead.
                    appAssembly = Assembly.GetEntryAssembly();
                    if(appAssembly == null) {
                        appAssembly = Assembly.GetExecutingAssembly();
                    }

                    if(appAssembly != null) {
                        exePath = Path.GetDirectoryName(appAssembly.Location);
                    }

                    // forceDebug turns logging on even without the flag file; InitLog still tries
                    // to read that file for the level.
                    if (forceDebug || File.Exists(exePath + "/debug.mode")) {    // Only init Logger if debug flag is set
                        DebugMode = true;
                        IsInited = InitLog(project);
                    }
                }
            }
            catch (Exception ex) {
                // Construction failures are only reported on stderr, and the instance then stays
                // inactive.
                System.Console.Error.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Finalizer flushes any buffered entries to the file.
        /// </summary>
        ~OLogger() {
            this.Close();
        }

        public void WriteLine(string s) {
            if (DebugMode) {
	            LogLevels nCurLevel;

                lock (theLock) {
			        // Counts this overload's own frame so the frame chosen in the level overload
			        // still points at the caller; passing the configured Level means the entry
			        // always passes the level check.
			        this.stackFrame++;
			        nCurLevel = this.Level;
                    this.WriteLine(s, nCurLevel);
                }
            }
        }

        public void WriteLine(string s, LogLevels level) {
            try {
                if (DebugMode) {
                    string leader = "\t";
                    StackTrace stackTrace;
                    StackFrame stackFrame;
                    string szClassName = "";
                    int nFileLineNumber;
                    string szFileLineNumber = "";
                    MethodBase method;
                    int dot, sep;
                    string result;
                    Process process;

                    lock (theLock) {
                        this.stackFrame++;

                        // Every message reaches the console; only the file copy is filtered by
                        // level.
                        Console.WriteLine(level.ToString() + "\t" + s);

                        // With Level at LOGGER_DEBUG (2), a LOGGER_VERBOSE (1) message is filed,
                        // while a LOGGER_PROCESS (3) message only goes to the console.
                        if (level <= this.Level) {
                            stackTrace = new StackTrace();
                            // Frame 0 is this method. Called through
                            // LoggerWrapper.WriteLine(string), the counter reaches 3: this method,
                            // OLogger.WriteLine(string), the wrapper method, then frame 3, which
                            // is the caller.
                            stackFrame = stackTrace.GetFrame(this.stackFrame);

                            method = stackFrame.GetMethod();
                            if (method != null)
                                szClassName = method.ToString();

                            while ((szClassName == null) && (this.stackFrame < 10)) {
                                this.stackFrame++;
                                szClassName = stackTrace.GetFrame(this.stackFrame).GetMethod().ToString();
                            }

                            if (szClassName != null) {
                                // MethodBase.ToString gives the return type, name and parameter
                                // list; cutting at the last '(' keeps text such as Void Run.
                                dot = szClassName.LastIndexOf('(');
                                if (dot >= 0)
                                    szClassName = szClassName.Substring(0, dot);
                            }

                            // GetFileName returns null when no debug symbols are available, and
                            // the declaring type name stands in for it.
                            result = stackFrame.GetFileName();
                            if (result != null) {    // strip down to filename
                                // LastIndexOfAny yields -1 when there is no separator, so sep
                                // becomes 0 and the whole name is kept; C:\src\App.cs becomes
                                // App.cs:.
                                sep = result.LastIndexOfAny(new char[] { '/', '\\' }) + 1;
                                if (sep >= 0)
                                    result = result.Substring(sep, (result.Length - sep));
                                result += ":";
                            }
                            else {
                                result = method.ReflectedType.FullName;
                                if (result != null) {    // strip down to last class name
                                    // Drops everything up to the first dot and any nested-type
                                    // suffix, so "DortaVo.Outer+Inner" becomes "Outer". A name
                                    // without a dot stays whole.
                                    sep = result.IndexOf('.') + 1;
                                    if (sep >= 0)
                                        result = result.Substring(sep, (result.Length - sep));
                                    sep = result.LastIndexOf('+');
                                    if (sep >= 0)
                                        result = result.Substring(0, sep);
                                    result += ":";
                                }
                            }

                            // Two extra tabs for short prefixes keep the messages roughly aligned
                            // in one column.
                            if ((szClassName.Length + result.Length) < 25)
                                leader += "\t\t";

                            nFileLineNumber = stackFrame.GetFileLineNumber();
                            // A line number of 0 means none is known, so the parentheses are left
                            // out.
                            if(nFileLineNumber > 0)
                                szFileLineNumber = "(" + nFileLineNumber + ")";

                            // Depends on the configured Level, not on the level of this message.
                            if (this.Level >= LogLevels.LOGGER_PROCESS) {    // adjust for process related info
                                process = Process.GetCurrentProcess();
                                s += " - " + process.ProcessName + "(" + process.Id + ") started @ " + process.StartTime.ToLongTimeString();
                                if (process != null) process.Close();
                            }

                            // Entry layout is level, timestamp, file or class, method, optional
                            // line, padding and message; it is only buffered here, not yet written
                            // to disk.
                            WriteLog(level.ToString() + "\t" + DateTime.Now.ToString() + "\t" + result + szClassName + szFileLineNumber + leader + s);
                        }
                    }
                    // Reset so the next call starts counting from zero; this also runs when the
                    // entry was filtered out by level.
                    this.stackFrame = 0;
                }
            }
            catch (Exception ex) {
                System.Console.Error.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Exceptions bypass the level filter and are flushed to the file at once.
        /// </summary>
        public void WriteLine(Exception ex) {
            if (DebugMode) {
                lock (theLock) {
                    Console.WriteLine(ex.Message);
                    WriteLog("Exception: " + DateTime.Now.ToString() + "\t" + ex.Message 
                                        + "\r\n" + ex.GetType().ToString()
                                        + "(\r\n" + ex.StackTrace
                                        + ")\r\n\r\n");
                    this.FlushToLog();
                }
            }
        }

        /// <summary>
        /// Appends the buffer to the file and empties it; if the file already exceeds Limit, it is
        /// first cut down to its last 100 lines.
        /// </summary>
        public void FlushToLog() {
            if (DebugMode) {
                try {
                    lock (theLock) {
                        FileInfo fileInf = new FileInfo(filePath);
                        if (fileInf.Exists) {
                            long fileSize = fileInf.Length;
                            // Trimming needs the buffer, since the kept lines are rebuilt in it
                            // ahead of the pending entries.
                            if (fileSize > Limit && streamMemory != null) {    // keep only last 100 lines
                                int count = 0;
                                int cutoff = 0;
                                string tstr;
                                using (StreamReader tinp = new StreamReader(filePath)) {
                                    while ((tstr = tinp.ReadLine()) != null) {
                                        count++;
                                    }
                                }
                                cutoff = count - 100;

                                count = 0;
                                MemoryStream oldMem = new MemoryStream(100);
                                if(oldMem == null)
                                    throw new MemberAccessException("Failed to create old MemoryStream(100) in DortaVo.Logger.");

                                MemoryStream newMem = new MemoryStream(100);
                                if(newMem == null)
                                    throw new MemberAccessException("Failed to create temp MemoryStream(100) in DortaVo.Logger.");

                                // Saves the pending entries so they can be placed after the kept
                                // old lines.
                                if (streamMemory != null && streamMemory.Length > 0)
                                    streamMemory.WriteTo(newMem);

                                using (StreamReader inp = new StreamReader(filePath)) {
                                    while ((tstr = inp.ReadLine()) != null) {
                                        if (count++ >= cutoff) {
                                            byte[] temp;
                                            // Re-encoded to UTF-16 to match the buffer format,
                                            // with the line end restored because ReadLine strips
                                            // it.
                                            temp = uniEncode.GetBytes(tstr);
                                            oldMem.Write(temp, 0, temp.Length);
                                            temp = uniEncode.GetBytes("\r\n");
                                            oldMem.Write(temp, 0, temp.Length);
                                        }
                                    }
                                }
        
                                // Opening without append truncates the file to empty, since the
                                // kept lines now live in the buffer.
                                StreamWriter outp = new StreamWriter(filePath, false);
                                outp.Close();
                                outp.Dispose();

                                // Overwrites from the start: old lines first, then the saved
                                // pending entries; together they are at least as long as the
                                // previous buffer, so no stale bytes remain after them.
                                streamMemory.Seek(0, SeekOrigin.Begin);
                                oldMem.WriteTo(streamMemory);
                                if(newMem != null && newMem.Length > 0)
                                    newMem.WriteTo(streamMemory);

                                oldMem.Close();
                                oldMem.Dispose();
                                oldMem = null;

                                newMem.Close();
                                newMem.Dispose();
                                newMem = null;
                            }
                        }

                        if (streamMemory != null && streamMemory.Length > 0) {    // write buffer to file, then clear buffer
                            StreamWriter logWriter = new StreamWriter(filePath, true);
                            byte[] bytes = new byte[streamMemory.Length];
                            streamMemory.Seek(0, SeekOrigin.Begin);
                            streamMemory.Read(bytes, 0, (int)streamMemory.Length);
                            // Decoded back to text, so the file is written in the StreamWriter's
                            // default encoding rather than UTF-16.
                            string byteString = uniEncode.GetString(bytes);
                            logWriter.Write(byteString);
                            logWriter.Flush();
                            logWriter.Close();
                            logWriter.Dispose();
                            // Emptying the buffer marks everything as written; Close relies on an
                            // empty buffer to release it.
                            streamMemory.SetLength(0);
                        }
                    }
                }
                catch (Exception ex) {
                    System.Console.Error.WriteLine(ex.Message);
                }
            }
        }

        public void Close() {
            if (DebugMode) {
                try {
                    lock (theLock) {
                        this.FlushToLog();
                        // Releases the buffer only when the flush emptied it; once it is null,
                        // WriteLog reports an error on stderr instead of buffering.
                        if (streamMemory != null && streamMemory.Length == 0) {
                            streamMemory.Close();
                            streamMemory.Dispose();
                            streamMemory = null;
                        }
                    }
                }
                catch (Exception ex) {
                    System.Console.Error.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Sets Project, filePath and Level from the debug.mode file and creates the buffer and
        /// encoder with a header entry; returns true on success, which the constructor stores in
        /// IsInited.
        /// </summary>
        private bool InitLog(string project) {
	        bool result = false;
            string inputLine, levelLine = "";

	        try {
                lock (theLock) {
                    if (DebugMode) {
                        if (project == null)
                            project = "OcluarisClient";
                        Project = project;
                        filePath = exePath + "/" + Project + ".txt";
                        try {
                            using (StreamReader inp = new StreamReader(exePath + "/debug.mode")) {
                                // The last line containing level= wins.
                                while ((inputLine = inp.ReadLine()) != null) {
                                    if (inputLine.Contains("level="))
                                        levelLine = inputLine;
                                }
                                inp.Close();
                            }
                        }
                        catch (Exception e) {
                            System.Console.Error.WriteLine("Caught exception: " + e.Message);
                            // If debug.mode cannot be read, debugging level 2 is assumed.
                            levelLine = "level=2";  // provide some debugging when we have real problems
                        }
                        // When no level line was found, a usage text ending in level=2 is appended
                        // to debug.mode; this run keeps the default LOGGER_DEBUG.
                        if (levelLine == "") {    // write out sample input if nothing was given
                            StreamWriter outp = new StreamWriter(exePath + "/debug.mode", true);
                            outp.Write("\r\n\r\n\t\t\tUsage\r\n");
                            outp.Write("--------------------------------------------------------------\r\n\r\n");
                            outp.Write("level=(integer) i.e., 'level=1'\r\n\r\n");
                            outp.Write("LOGGER_INFO    - 0\t general information\r\n");
                            outp.Write("LOGGER_VERBOSE - 1\t more detailed information\r\n");
                            outp.Write("LOGGER_DEBUG   - 2\t debugging information\r\n");
                            outp.Write("LOGGER_PROCESS - 3\t add process details\r\n");
                            outp.Write("level=2");
                            outp.Flush(); outp.Close(); outp.Dispose();
                        }
                        // Only an exact whole-line match changes Level; anything else, such as
                        // level=4 or a line with leading spaces, leaves LOGGER_DEBUG.
                        if (levelLine == "level=0")
                            Level = LogLevels.LOGGER_INFO;
                        else if (levelLine == "level=1")
                            Level = LogLevels.LOGGER_VERBOSE;
                        else if (levelLine == "level=2")
                            Level = LogLevels.LOGGER_DEBUG;
                        else if (levelLine == "level=3")    // add process related details
                            Level = LogLevels.LOGGER_PROCESS;

                        streamMemory = new MemoryStream(100);
                        if (streamMemory == null)
                            throw new MemberAccessException("Failed to create MemoryStream(100) in DortaVo.Logger.");

                        uniEncode = new UnicodeEncoding();
                        if (uniEncode == null)
                            throw new MemberAccessException("Failed to create UnicodeEncoding in DortaVo.Logger.");

                        // Header with project name, start time and level name and number, marking
                        // where this run begins in the file.
                        this.byteString = uniEncode.GetBytes("\r\n\r\n\t\t" + Project + "\t\t" + DateTime.Now.ToString() + "\t\tLevel: " + this.Level + "(" + (int)this.Level + ")\r\n----------------------------------------------------------------------------------------------------------------------------\r\n\r\n");
                        streamMemory.Write(byteString, 0, byteString.Length);
                        result = true;
                    }
                }
            } catch (Exception e) {
                Console.Error.WriteLine(e.Message);
                result = false;
            }
            return (result);
        }
        
        /// <summary>
        /// Buffers one line followed by CRLF; does nothing before a successful InitLog, and errors
        /// only go to stderr.
        /// </summary>
        private void WriteLog(string s) {
            try {
                if(IsInited) {
                    if(streamMemory == null)
                        throw new MemberAccessException("Failed to access MemoryStream in DortaVo.Logger.");
                    if(uniEncode == null)
                        throw new MemberAccessException("Failed to access UnicodeEncoding in DortaVo.Logger.");
                
                    lock (theLock) {
                        byteString = uniEncode.GetBytes(s);
                        streamMemory.Write(byteString, 0, byteString.Length);
                        byteString = uniEncode.GetBytes("\r\n");
                        streamMemory.Write(byteString, 0, byteString.Length);
                    }
                }
            } catch (Exception e) {
                System.Console.Error.WriteLine(e.Message);
            }
        }       
    }
}
