/*
 * Logging overloads for a message with or without an EventLogEntryType, a stack label, or an
 * exception; each writes one entry to the USBio_LOG event log (on Mono, where MONO_EVENTLOG_TYPE
 * points); a failure to write is ignored.
 */
using System;
using System.Diagnostics;

namespace UCBioBSP
{
    class log
    {
        /// <summary>
        /// The log and source names are compile-time constants, so changing either requires a
        /// rebuild.
        /// </summary>
        private const string LOG_NAME = "USBio_LOG";
        private const string SOURCE = "USBio";

        public log()
        {
        }

        public void WriteEntry(String input, EventLogEntryType entryType)
        {
            try
            {
                if (!EventLog.SourceExists(SOURCE)) EventLog.CreateEventSource(SOURCE, LOG_NAME);
                EventLog.WriteEntry(SOURCE, input, entryType);
            }
            catch
            {
            }
        }

        public void WriteEntry(String input)
        {
            WriteEntry(input, EventLogEntryType.Information);
        }

        public void WriteEntryStack(String inicio)
        {
            WriteEntry(inicio + Environment.NewLine + Environment.StackTrace);
        }

        public void WriteEntry(Exception ex)
        {
            WriteEntry(ex.ToString(), EventLogEntryType.Error);
        }
    }
}
