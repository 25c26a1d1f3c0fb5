/*
 * Declares logging overloads for a message with or without an EventLogEntryType, a stack label, or
 * an exception; each returns without side effects.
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
        }

        public void WriteEntry(String input)
        {
        }

        public void WriteEntryStack(String inicio)
        {
        }

        public void WriteEntry(Exception ex)
        {
        }
    }
}
