using System.Collections.Generic;
using UnityEngine;

namespace com.belvaro
{
/// <summary>
/// This component is intended as a place to direct log output from a child thread. It's not sustainable to CALL debug.Log from 
/// off the UI thread of unity. To use this component, just add it as usual to an object, (best if the object persists across the whole session) 
/// and then call LogEntry.
/// </summary>
    public class QualeniaThreadedLogger : MonoBehaviour
    {
        volatile bool mLogFlag;
        private List<QualeniaLogEntry> mLogEntries = new List<QualeniaLogEntry>();

        public void LogEntry(QualeniaLogEntry entry)
        {   
            lock (mLogEntries)
            {
                mLogEntries.Add(entry);
                mLogFlag = true;
            }
        }

        void PrintLogEntries()
        {
            lock (mLogEntries)
            {
                foreach (var entry in mLogEntries)
                {
                    if (Application.isEditor)
                    {
                        QualeniaLog.DebugLog("BkgThread:" + entry.Message + "\n" + entry.StackTrace, entry.LogType);
                    }
                    else
                    {
                        QualeniaLogger.OnLogEvent(entry.Message, entry.StackTrace, entry.LogType);
                    }
                }
                mLogEntries.Clear();
                mLogFlag = false;
            }
        }

        public void Update()
        {
            if (mLogFlag)
            {
                PrintLogEntries();
            }
        }
    }
}
