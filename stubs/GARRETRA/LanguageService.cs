// Stand-in for the SAS IOM language service (namespace GARRETRA): LanguageService, LanguageService_1_1,
// its log line types and carriage controls, the SubmitComplete event, and the ODS_1_1 interface.
// It runs no SAS: Submit keeps the code and lists each submitted line in the log, numbered as the
// engine numbers source lines; the log is handed back through FlushLogLines.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GARRETRA
{
    /// <summary>What kind of line a log line is.</summary>
    public enum LanguageServiceLineType
    {
        LanguageServiceLineTypeNormal = 0,
        LanguageServiceLineTypeHilighted = 1,
        LanguageServiceLineTypeSource = 2,
        LanguageServiceLineTypeTitle = 3,
        LanguageServiceLineTypeByline = 4,
        LanguageServiceLineTypeFootnote = 5,
        LanguageServiceLineTypeError = 6,
        LanguageServiceLineTypeWarning = 7,
        LanguageServiceLineTypeNote = 8,
        LanguageServiceLineTypeMessage = 9,
    }

    /// <summary>How a log line is placed relative to the one before it.</summary>
    public enum LanguageServiceCarriageControl
    {
        LanguageServiceCarriageControlNormal = 0,
        LanguageServiceCarriageControlSkipLine = 1,
        LanguageServiceCarriageControlNewPage = 2,
        LanguageServiceCarriageControlOverPrint = 3,
        LanguageServiceCarriageControlExtension = 4,
    }

    /// <summary>Raised when submitted code has finished; sasrc is its return code.</summary>
    public delegate void CILanguageEvents_SubmitCompleteEventHandler(int sasrc);

    /// <summary>Runs submitted code and keeps its log.</summary>
    public interface ILanguageService
    {
        /// <summary>True: Submit returns at once and SubmitComplete tells when the code is done.</summary>
        bool Async { get; set; }

        /// <summary>Submits code.</summary>
        void Submit(string code);

        /// <summary>Stops the submitted code; the log it has not handed back yet is dropped.</summary>
        void Cancel();

        /// <summary>Returns the service to its first state: the log not handed back is dropped, line numbers restart.</summary>
        void Reset();

        /// <summary>Hands back (and removes) up to numLinesRequested log lines with their carriage controls and line types.</summary>
        void FlushLogLines(int numLinesRequested, out Array carriageControls, out Array lineTypes, out Array logLines);

        /// <summary>Raised when submitted code is done.</summary>
        event CILanguageEvents_SubmitCompleteEventHandler SubmitComplete;
    }

    /// <summary>The language service of version 1.1.</summary>
    public interface LanguageService_1_1 : ILanguageService
    {
        /// <summary>The next source line is numbered 1.</summary>
        void ResetLogLineNumbers();

        /// <summary>True: the log is flushed after each step.</summary>
        bool FlushLogPerStep { get; set; }
    }

    /// <summary>The output delivery system of a workspace (no member of it is called).</summary>
    public interface ODS_1_1
    {
    }

    internal sealed class LanguageServiceImpl : LanguageService_1_1
    {
        private readonly Workspace m_Workspace;
        private readonly object m_Sync = new object();
        private readonly List<string> m_Lines = new List<string>();
        private readonly List<LanguageServiceLineType> m_Types = new List<LanguageServiceLineType>();
        private readonly List<LanguageServiceCarriageControl> m_Controls = new List<LanguageServiceCarriageControl>();
        private int m_NextLineNumber = 1;
        private bool m_Async;
        private bool m_FlushLogPerStep;

        internal LanguageServiceImpl(Workspace workspace)
        {
            m_Workspace = workspace;
        }

        public event CILanguageEvents_SubmitCompleteEventHandler SubmitComplete;

        public bool Async
        {
            get { m_Workspace.CheckOpen(); return m_Async; }
            set { m_Workspace.CheckOpen(); m_Async = value; }
        }

        public bool FlushLogPerStep
        {
            get { m_Workspace.CheckOpen(); return m_FlushLogPerStep; }
            set { m_Workspace.CheckOpen(); m_FlushLogPerStep = value; }
        }

        public void Submit(string code)
        {
            m_Workspace.CheckOpen();
            // The stand-in runs nothing, so the code is done as soon as it is listed (also when Async).
            string[] lines = (code ?? String.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            int count = lines.Length;
            if (count > 1 && lines[count - 1].Length == 0)
                count--;    // the line break ending the code opens no line
            lock (m_Sync)
            {
                for (int i = 0; i < count; i++)
                {
                    m_Lines.Add(String.Format(CultureInfo.InvariantCulture, "{0,-10} {1}", m_NextLineNumber++, lines[i]));
                    m_Types.Add(LanguageServiceLineType.LanguageServiceLineTypeSource);
                    m_Controls.Add(LanguageServiceCarriageControl.LanguageServiceCarriageControlNormal);
                }
            }
            CILanguageEvents_SubmitCompleteEventHandler handler = SubmitComplete;
            if (handler != null)
                handler(0);
        }

        public void Cancel()
        {
            m_Workspace.CheckOpen();
            lock (m_Sync)
                Drop();
        }

        public void Reset()
        {
            m_Workspace.CheckOpen();
            lock (m_Sync)
            {
                Drop();
                m_NextLineNumber = 1;
            }
        }

        public void ResetLogLineNumbers()
        {
            m_Workspace.CheckOpen();
            lock (m_Sync)
                m_NextLineNumber = 1;
        }

        public void FlushLogLines(int numLinesRequested, out Array carriageControls, out Array lineTypes, out Array logLines)
        {
            m_Workspace.CheckOpen();
            lock (m_Sync)
            {
                int n = Math.Max(0, Math.Min(numLinesRequested, m_Lines.Count));
                carriageControls = m_Controls.GetRange(0, n).ToArray();
                lineTypes = m_Types.GetRange(0, n).ToArray();
                logLines = m_Lines.GetRange(0, n).ToArray();
                m_Controls.RemoveRange(0, n);
                m_Types.RemoveRange(0, n);
                m_Lines.RemoveRange(0, n);
            }
        }

        private void Drop()
        {
            m_Lines.Clear();
            m_Types.Clear();
            m_Controls.Clear();
        }
    }
}
