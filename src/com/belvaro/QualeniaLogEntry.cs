/*
 * Carries one buffered log message together with its captured stack trace and severity.
 */
using UnityEngine;

namespace com.belvaro
{
    public class QualeniaLogEntry
    {
        public string Message;
        public string StackTrace;
        public LogType LogType;
    }
}
