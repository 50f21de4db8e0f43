/*
 * Base for runnable tasks that each hold a ClientSetupConfiguration, report progress and keep
 * their own log. Subclasses implement Run and call WriteLog. WriteLog updates StatusDescription,
 * appends an entry to the log list and raises Log for any listener. Property setters raise
 * PropertyChanged only when a value actually changes. Reset clears the log and both status texts
 * but leaves IsEnabled and IsReadOnly as they are.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SccmManager.ClientLoader.Annotations;

namespace SccmManager.Loader.Model.Setup
{
    public abstract class TaskItemBase : ITaskItem, INotifyPropertyChanged
    {
        public abstract bool Run();

        public event EventHandler<LogItem> Log;

        /// <summary>
        /// Logging hands out this same list rather than a copy, so readers see entries added later,
        /// and subclasses adding to it directly bypass the Log event.
        /// </summary>
        protected readonly List<LogItem> m_logging;

        public IEnumerable<LogItem> Logging => m_logging;

        public bool IsReadOnly
        {
            get => m_isReadOnly;
            set
            {
                if (value == m_isReadOnly)
                {
                    return;
                }

                m_isReadOnly = value;
                OnPropertyChanged();
            }
        }

        public bool IsEnabled
        {
            get => m_isEnabled;
            set
            {
                if (value == m_isEnabled)
                {
                    return;
                }

                m_isEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Name is a plain auto-property and raises no PropertyChanged when reassigned.
        /// </summary>
        public string Name { get; set; }

        public string StatusDescription
        {
            get => m_statusDescription;
            set
            {
                if (value == m_statusDescription)
                {
                    return;
                }

                m_statusDescription = value;
                OnPropertyChanged();
            }
        }

        public string Status
        {
            get => m_status;
            set
            {
                if (value == m_status)
                {
                    return;
                }

                m_status = value;
                OnPropertyChanged();
            }
        }

        private string m_status;

        private string m_statusDescription;

        private bool m_isEnabled;

        private bool m_isReadOnly;

        public ClientSetupConfiguration Configuration => m_configuration;

        private readonly ClientSetupConfiguration m_configuration;

        protected TaskItemBase(string name, ClientSetupConfiguration configuration)
        {
            m_logging = new List<LogItem>();

            m_status = "";
            m_statusDescription = "";
            // New tasks start enabled and not read-only, with empty status texts rather than null.
            m_isEnabled = true;
            Name = name;
            m_configuration = configuration;
        }

        protected TaskItemBase(string name, ClientSetupConfiguration configuration, EventHandler<LogItem> log) : this(name,
            configuration)
        {
            // Assigning the event inside the class replaces any handlers with this single
            // delegate; a null log leaves no subscriber.
            Log = log;
        }

        public virtual void WriteLog(string message, LogType type = LogType.Info)
        {
            // StatusDescription only notifies on a new value, so repeating a message still adds a
            // log entry and raises Log but raises no PropertyChanged.
            StatusDescription = message;
            var logItem = new LogItem { Type = type, Message = message };
            m_logging.Add(logItem);
            Log?.Invoke(this, logItem);
        }

        public void Reset()
        {
            m_logging.Clear();
            StatusDescription = "";
            Status = "";
        }

        #region PropertyChange

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion PropertyChange
    }
}
