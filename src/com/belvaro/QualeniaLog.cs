/*
 * Routes log messages either to Unity's console or to subscribers of QualeniaLogger.LogEntryAdded,
 * depending on the calling thread and whether the game runs in the editor. InitLogger must run
 * first on the main thread. It records that thread's id, sets the shared enable flag from the
 * build type, and creates the persistent QualeniaThreadedLogger that buffers messages from other
 * threads for later replay. QualeniaLogger is a static front over one shared unprefixed
 * QualeniaLog, and every QualeniaLog instance shares the static flag and routing state.
 */
using System;
using System.Threading;
using UnityEngine;

namespace com.belvaro
{
    /// <summary>
    /// A Log Event class which is used to report on events of interest. Used for Analytics, warnings/errors, etc. This class is called back
    /// </summary>
    public class QualeniaLog
    {
        
        // static logger used to create instances, this isn't the preferred way to do it though for automated systems
        static private QualeniaThreadedLogger GlobalThreadedLogger = null;
        /// <summary>
        /// Stays -1 until InitLogger runs; before that no thread matches, and since there is no
        /// threaded logger either, messages are dropped.
        /// </summary>
        static private int mainThreadId = -1;
        static private bool mLogEnabled = true;
        private string mPrefix = string.Empty;

        static bool CheckDevBuild
        {
            get
            {
                // True in development builds and in the editor; other builds turn all logging off
                // once InitLogger runs.
                if (Debug.isDebugBuild || Application.isEditor) 
                {
                    return true;
                }
                return false;
            }
        }


        public static void InitLogger()
        {
            // Repeated calls do nothing once the threaded logger exists.
            if (GlobalThreadedLogger == null)
            {
                mLogEnabled = CheckDevBuild;
                mainThreadId = Thread.CurrentThread.ManagedThreadId;
                GameObject g = new GameObject("QualeniaThreadedLogger");
                // Keeps the logger object alive across scene loads so buffered background messages
                // keep being drained.
                GameObject.DontDestroyOnLoad(g);
                GlobalThreadedLogger = g.AddComponent<QualeniaThreadedLogger>();
                QualeniaLogger.Log("QUALENIALogger initialized enabled=" + mLogEnabled + " mainThreadId=" + mainThreadId);
            }
        }   
        /// <summary>
        /// Create a new event log object with the given prefix
        /// </summary>
        /// <param name="prefix"></param>
        /// 
        public QualeniaLog(string prefix = "")
        {
            
            if (prefix.Length == 0)
            {
                mPrefix = prefix;
            }
            else
            {
                // Example: prefix "Net" makes every message start with "[Net] "; an empty prefix
                // adds nothing.
                mPrefix = "[" + prefix + "] ";
            }
        }

        public static void DebugLog(string msg, LogType logType)
        {
            switch (logType)
            {
                // Assert messages are dropped; Exception and Error both go to Debug.LogError.
                case LogType.Assert:
                    break;
                case LogType.Exception:
                case LogType.Error:
                    Debug.LogError(msg);
                    break;
                case LogType.Warning:
                    Debug.LogWarning(msg);
                    break;
                default:
                    Debug.Log(msg);
                    break;
            }
            
        }
        
        void LogExt(string inmsg, LogType logType)
        {
            if (mLogEnabled)
            {
                var msg = mPrefix + inmsg;
                // Messages from the recorded main thread are emitted at once; other threads
                // enqueue an entry that QualeniaThreadedLogger replays from its Update.
                if (Thread.CurrentThread.ManagedThreadId == mainThreadId)
                {
                    if (Application.isEditor)
                    {
                        QualeniaLog.DebugLog(msg, logType);
                    }
                    else
                    {
                        // Outside the editor nothing reaches Unity's console from here; output
                        // goes only to LogEntryAdded subscribers.
                        QualeniaLogger.OnLogEvent(msg, System.Environment.StackTrace, logType);
                    }
                }
                else
                {
                    if (GlobalThreadedLogger != null)
                    {
                        // Environment.StackTrace is captured now, on the logging thread, so the
                        // replayed entry still shows where the message came from.
                        GlobalThreadedLogger.LogEntry(new QualeniaLogEntry
                        {
                            Message = msg, LogType=logType,
                            StackTrace = System.Environment.StackTrace
                        });
                    }
                }
            }    
        }

        /// <summary>
        /// Log a msg and write it to the event log.
        /// </summary>
        /// <param name="msg"></param>
        public void Log(string msg)
        {
            if (mLogEnabled)
            {
                LogExt(msg, LogType.Log);
            }
        }

        public void LogWarning(string msg)
        {
            if (mLogEnabled)
            {   
                LogExt(msg, LogType.Warning);
            }
        }

        public void LogException(Exception ex)
        {
            if (mLogEnabled)
            {
                // The message and the stack trace are sent as two separate entries.
                LogExt(ex.Message, LogType.Exception);
                LogExt(ex.StackTrace, LogType.Exception);
            }
        }

        public void Log(string msg, params object [] args)
        {
            // string.Format throws FormatException if placeholders and arguments don't match.
            this.Log(string.Format(msg, args));
        }

        public void LogWarning(string msg, params object[] args)
        {
            this.LogWarning(string.Format(msg, args));
        }

        public void LogError(string msg)
        {
            if (mLogEnabled)
            {
                LogExt(msg, LogType.Error);
            }
        }
    }
    
    /// <summary>
    /// The main Logger class. use this as the primary point of session logging. It can be set up ahead of time
    /// or you can just use it modaly. EG QualeniaLogger.Log (mylogmsg)
    /// </summary>
    public class QualeniaLogger
    {

        public static event LogEntryAddedEventHandler LogEntryAdded;
        /// <summary>
        /// Shared unprefixed log behind all the static methods.
        /// </summary>
        public static QualeniaLog Instance = new QualeniaLog(string.Empty);

        public QualeniaLogger()
        {
        }

        public static QualeniaLog GetLog(string prefix)
        {
            // Each call makes a new prefixed log, which still obeys the shared static enable flag.
            return new QualeniaLog(prefix);
        }


        // Use instance methods to support logging to different Log(s).
        public static void Log(string msg)
        {
            Instance.Log(msg);
        }
        
        public static void LogWarning(string msg)
        {
            QualeniaLogger.Instance.LogWarning(msg);
        }

        public static void LogError(string msg)
        {
            QualeniaLogger.Instance.LogError(msg);
        }
        public static void Log(string msg, params object[] args)
        {
            Instance.Log(string.Format(msg, args));
        }
        
        public static void LogWarning(string msg, params object[] args)
        {
            QualeniaLogger.Instance.LogWarning(string.Format(msg, args));
        }

        public static void LogException(Exception ex)
        {
            Instance.LogException(ex);
        }
        
        public static void OnLogEvent(string msg, string stack, LogType logType)
        {
            // With no subscribers the message is discarded.
            if (LogEntryAdded != null)
            {
                LogEntryAdded(msg, stack, logType);
            }
        }
    }
}
