/*
 * Mirrors Unity log output into an on-screen text area and, optionally, into a file. Awake
 * subscribes AnyLog to Application.logMessageReceived; AnyLog filters each message by type,
 * colours it with rich text, appends it and sets a flag that Update uses to scroll to the bottom
 * in a later frame. WriteToFile opens the log file on the first shown message and flushes after
 * each entry. The remaining public methods serve UI controls: clearing the text, font size, panel
 * transparency and creating the console.
 */
using Game.Windows;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Debugging
{
    public class CustomDebug : Singleton<CustomDebug>
    {
        /// <summary>
        /// Wraps one entry in a colour tag with a line break before and after; argument 0 is the
        /// colour, 1 the text.
        /// </summary>
        const string ConsoleString = "\n<color={0}>{1}</color>\n";

        [Tooltip("Enable or not developer console in Editor")]
        public bool m_enableConsoleEditor;
        [Tooltip("Enable or not developer console")]
        public bool m_enableConsole;
        [Tooltip("Show console if is any message to log")]
        public bool m_popupOnLog;
        [Tooltip("Log filename")]
        public string m_logFileName = "debug_log.errFile";
        [Tooltip("need save log into file")]
        public bool m_writeToFile;
        [Tooltip("Maximum characters in log")]
        public int m_maxLogLength = 10000;
        [Tooltip("Text area to add log")]
        public Text m_logTextField;
        [Tooltip("Textarea scrolrect")]
        public ScrollRect m_textAreaScroll;

        [Header("Log type to show:")]
        [Tooltip("Trace log messages")]
        public bool m_showTrace;
        [Tooltip("Trace log messages")]
        public bool m_showException = true;
        [Tooltip("Trace log messages")]
        public bool m_showAssertion;
        [Tooltip("Trace log messages")]
        public bool m_showError = true;
        [Tooltip("Trace log messages")]
        public bool m_showWarning = true;
        [Tooltip("Trace log messages")]
        public bool m_showLog;

        //Log file writer:
        BinaryWriter fileWriter;
        private bool resetPosition;

        private void Awake()
        {
            Application.logMessageReceived += AnyLog;
            // Trace output is forced on at start, whatever the inspector value.
            m_showTrace = true;
            m_logTextField.supportRichText = true;
            m_textAreaScroll.verticalNormalizedPosition = 0;

        }

        public void CreateConsole()
        {
            if (m_enableConsole)
            {
                Console.Create(transform);
            }
        }

        void Update()
        {
            // The scroll reset is applied here rather than in AnyLog, in the frame after the text
            // was changed.
            if (resetPosition)
            {
                m_textAreaScroll.verticalNormalizedPosition = 0;
                resetPosition = false;
            }
        }

        private void AnyLog(string logMessage, string trace, LogType logType)
        {
            bool _isMessage = false;
            string _allMessage =
                    DateTime.Now + ", " +
                    logType + ":\n" +
                    logMessage;
            // The full text holds the local time, the log type and the message, plus the stack
            // trace when m_showTrace is set.
            if (m_showTrace)
            {
                _allMessage += "\nTrace:" +
                            trace;
            }
            string _htmlColor = string.Empty;

            switch (logType)
            {
                case LogType.Exception:
                    if (m_showException)
                    {
                        _isMessage = true;
                        _htmlColor = "red";
                    }
                    break;
                case LogType.Error:
                    if (m_showError)
                    {
                        _isMessage = true;
                        _htmlColor = "red";
                    }
                    break;
                case LogType.Warning:
                    if (m_showWarning)
                    {
                        _isMessage = true;
                        _htmlColor = "orange";
                    }
                    break;
                case LogType.Assert:
                    if (m_showAssertion)
                    {
                        _isMessage = true;
                        _htmlColor = "green";
                    }
                    break;
                case LogType.Log:
                    if (m_showLog)
                    {
                        _isMessage = true;
                        _htmlColor = "grey";
                    }
                    break;
                // Any other log type is shown in magenta, governed by the same m_showLog flag as
                // plain logs.
                default:
                    if (m_showLog)
                    {
                        _isMessage = true;
                        _htmlColor = "magenta";
                    }
                    break;
            }
            if (!_isMessage)
                return;

            // Snaps back to the bottom only when the view was already there (within 0.001) or all
            // text fits in view, so a user who scrolled up keeps the position.
            resetPosition = m_textAreaScroll.verticalNormalizedPosition <= 0.001f || m_textAreaScroll.verticalScrollbar.size >= 1F;

            // Only messages that pass the type filter reach the file.
            WriteToFile(_allMessage);

            string inLog2 = string.Format(ConsoleString, _htmlColor, _allMessage);
            string inLog = m_logTextField.text + inLog2;
            // When the combined text would reach m_maxLogLength, the old log is dropped and only
            // the new entry kept; with the default 10000, 9950 existing characters plus a
            // 100-character entry leave just that entry.
            if (inLog.Length >= m_maxLogLength)
            {
                inLog = inLog2;
                resetPosition = true;
            }

            m_logTextField.text = inLog;

            // With m_popupOnLog, an inactive console object is reactivated by the next shown
            // message.
            if (m_popupOnLog && !this.gameObject.activeInHierarchy)
                this.gameObject.SetActive(true);

        }

        private void WriteToFile(string data)
        {
            if (!m_writeToFile)
                return;

            if (fileWriter == null)
            {
                string _path = Application.persistentDataPath + "/" + m_logFileName;
                // FileMode.Create replaces any file of the same name, so each new writer starts a
                // fresh log.
                FileStream logFile = new FileStream(_path, FileMode.Create);
                m_logTextField.text += string.Format(ConsoleString, "white", "Log file created: " + _path);
                fileWriter = new BinaryWriter(logFile);
            }
            // BinaryWriter.Write(string) puts a length prefix ahead of each entry's bytes; Flush
            // writes the entry out at once.
            fileWriter.Write(data +
                "\n==================================================================================\n\n\n");
            fileWriter.Flush();
        }

        public void ToogleLogPanelColor(Toggle tog)
        {
            // Checked makes the panel background opaque, unchecked makes it half transparent.
            if (tog.isOn)
            {
                m_textAreaScroll.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            }
            else
            {
                m_textAreaScroll.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
            }
        }

        public void Clear()
        {
            m_logTextField.text = string.Empty;
        }

        public void FontSize(Scrollbar scroll)
        {
            // Maps the scrollbar value 0..1 onto 17..32 and truncates; 0.5 gives 24.5, so a size
            // of 24.
            float _fontSize = Mathf.Lerp(17f, 32f, scroll.value);
            m_logTextField.fontSize = (int)_fontSize;
        }

    }
}
