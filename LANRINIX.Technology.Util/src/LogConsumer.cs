/*
 * Implements ILog by forwarding every message unchanged to the logger given at construction, and
 * subclasses inherit this Log.
 */
namespace LANRINIX.Technology.Util
{
    public class LogConsumer : ILog
    {
        private ILog m_log;

        public ILog LogProvider { get { return m_log; } }

        public LogConsumer(ILog log)
        {
            m_log = log;
        }

        public void Log(string message, LogMessageType type)
        {
            m_log.Log(message, type);
        }
    }
}
