/*
 * A single process-wide logger that writes every line through Console.Out with a date and time
 * stamp. In File mode the constructor redirects Console.Out to ProFlightPlugin.log in the working
 * directory, and Close puts the original console writer back. The mode is fixed by whichever
 * Instance overload runs first, so a file logger has to be requested before any other code calls
 * Instance().
 */
using System;
using System.IO;

namespace ProFlightPlugin.FlightEvents
{

    public class EventLogger
    {
        public enum Mode
        {
            File,
            Console
        }

        private Mode            m_Mode;
        private FileStream      m_LogFile;
        private StreamWriter    m_LogWriter;
        /// <summary>
        /// Saved at construction so that Close, or a failed file open, can restore console output.
        /// </summary>
        private TextWriter      m_OldConsole;

        private static EventLogger m_Instance;

        private EventLogger(Mode mode)
        {
            m_Mode   = mode;
            m_OldConsole = Console.Out;

            if (Mode.Console == m_Mode)
            {
                return;
            }

            try
            {
                // FileMode.Create truncates any earlier log. The stream is closed at once and the
                // file is reopened by name through a StreamWriter.
                m_LogFile = new FileStream("./ProFlightPlugin.log", FileMode.Create, FileAccess.Write);
                m_LogFile.Close();

                m_LogWriter = new StreamWriter(m_LogFile.Name);
                Console.SetOut (m_LogWriter);

                // This runs while m_Instance is still null, so Instance() builds a Console-mode
                // logger that the outer assignment then replaces. The line still reaches the file
                // because Console.Out is already redirected.
                Instance().Write("Starting Logging");
            }
            catch (Exception e)
            {
                Console.SetOut(m_OldConsole);
                Console.WriteLine("Cannot open ProFlightPlugin.log for writing");
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// The mode has effect only on the first call; later calls return the existing logger
        /// whatever mode they pass.
        /// </summary>
        public static EventLogger Instance(Mode mode)
        {
            if (m_Instance == null)
            {
                m_Instance = new EventLogger(mode);
            }

            return m_Instance;
        }

        public static EventLogger Instance()
        {
            if (m_Instance == null)
            {
                m_Instance = new EventLogger(Mode.Console);
            }

            return m_Instance;
        }

        /// <summary>
        /// Does nothing in Console mode, because m_LogWriter is set only when the file opened.
        /// </summary>
        public void Close()
        {
            if (m_LogWriter != null)
            {
                Write("Plugin is Exiting");
                Console.SetOut(m_OldConsole);
                m_LogWriter.Close();
            }
        }

        public void Write(string str)
        {
            Console.WriteLine(str + " Date: " + DateTime.Now.ToShortDateString() + " Time: " + DateTime.Now.TimeOfDay);
            // Flushing after each line keeps the file current even if the process ends without
            // calling Close.
            Console.Out.Flush();
        }
    }
}
