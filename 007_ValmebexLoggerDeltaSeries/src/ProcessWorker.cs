using System;
using System.ComponentModel;
using System.Threading;
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries
{
    /// <summary>
    /// This class provides a mechanism for performing tasks (generally processing) on a background thread but providing progress information to the user.
    /// To use the class simply call StartProcess()
    /// A ProcessWorker class can be used multiple times to execute multiple agregate tasks for reuse.
    /// A ProcessWorker object can be run by either XAML elements or C# code for updating progress.
    /// </summary>
    public class ProcessWorker : INotifyPropertyChanged
    {
        public delegate void ProcessStartDelegate(ProcessWorker sender,object argument, ProcessWorkerOutputArgs output);
        public delegate void ProcessDelegate(ProcessWorker sender, object argument);
        public delegate void ProcessEndDelegate(ProcessWorker sender, object argument, ProcessWorkerOutputArgs output);
        public delegate void ProgressChangedDelegate(ProcessWorker sender);

        public event ProgressChangedDelegate ProgressChanged;//reports changes in progress
        public event ProcessEndDelegate ProcessCompleted;//report end of process completion.
        public event ProcessDelegate ProcessStarted;

        int m_ProgressCounter = 0;
        bool m_IsProcessing = false;
        bool m_HasComments = false;

        string m_ProcessName = "Default_Process_Name";
        string m_Comments = "";

        int m_MaxProgress = 0;
        object m_ProcessKey = null;

        double m_ProcessPercentage = 0;

        Thread m_ProcessThread = null;
        Action m_InnerPostProcess = null;
        readonly object m_StartLock = new object();

        bool m_IsIndeterminate = false;
        bool m_IsCancelled = false;
        bool m_IsCancellable = false;

        public bool IsProcessing { get { return m_IsProcessing; } private set { m_IsProcessing = value; NotifyPropertyChanged("IsProcessing"); } }

        /// <summary>
        /// If true changes the progress bar display to an indeterminate style animation to show background task is working but not known when complete.
        /// Set to false if the task completion is known. i.e. All count must be used when this is false.
        /// </summary>
        public bool IsIndeterminate
        {
            get { return m_IsIndeterminate; }
            set { m_IsIndeterminate = value; if (PropertyChanged != null)PropertyChanged(this, new PropertyChangedEventArgs("IsIndeterminate")); }
        }

        /// <summary>
        /// The number representing completion of the task.
        /// i.e. a file of 200 lines would require 200 progress counts.
        /// </summary>
        public int MaxProgress
        {
            get { return m_MaxProgress; }
            set { m_MaxProgress = value; UpdateProgressPercentage(); NotifyPropertyChanged("MaxProgress"); }
        }

        /// <summary>
        /// True if there are comments to display
        /// </summary>
        public bool HasComments { get { return m_HasComments; } private set { m_HasComments = value; NotifyPropertyChanged("HasComments"); } }

        /// <summary>
        /// The string provided to StartProcess() the operation.
        /// </summary>
        public string Name { get { return m_ProcessName; } private set { m_ProcessName = value; NotifyPropertyChanged("Name"); } }
        
        /// <summary>
        /// string describing the current state of the operation. (Rountinely updated)
        /// </summary>
        public string Comments
        {
            get { return m_Comments; }
            private set
            {
                if (!string.IsNullOrEmpty(value)) HasComments = true;
                else HasComments = false;

                m_Comments = value; NotifyPropertyChanged("Comments");
            }
        }

        public int Progress { get { return m_ProgressCounter; } private set { m_ProgressCounter = value; UpdateProgressPercentage(); NotifyPropertyChanged("Progress"); } }

        /// <summary>
        /// This key uniquely identifies a process. It is provided to ProcessWorkerOutputArgs. Typically set to a pointer to the callgin object when running multiple processes.
        /// </summary>
        public object ProcessKey { get { return m_ProcessKey; } private set { m_ProcessKey = value; NotifyPropertyChanged("ProcessKey"); } }

        public double ProgressPercentage { get { return m_ProcessPercentage; } private set { m_ProcessPercentage = value; NotifyPropertyChanged("ProgressPercentage"); } }

        /// <summary>
        /// Only a flag: nothing here stops the thread, so the task must poll it and return early.
        /// StartProcess resets it to false.
        /// </summary>
        public bool IsCancelled
        {
            get { return m_IsCancelled; }
            set { m_IsCancelled = value;
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("IsCancelled"));
            }
        }

        /// <summary>
        /// Process isn't cancellable by default
        /// </summary>
        public bool IsCancellable
        {
            // StartProcess sets this back to false, so a task that can be cancelled must set it
            // after starting.
            get { return m_IsCancellable; }
            set
            {
                m_IsCancellable = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("IsCancellable"));
            }
        }

        /// <summary>
        /// Provides a method of running a background process.
        /// </summary>
        /// <param name="key">A reference for the calling process for accesing progress updates.</param>
        /// <param name="name">The name of the process to be displayed to the user.</param>
        /// <param name="comments">Any Comments to add displayable to the user</param>
        /// <param name="argument">A method of input to the background task</param>
        /// <param name="startDelegate">The process to be executed in the background.</param>
        /// <param name="completionCallback">A method called upon completion of the task to symbolise it has been completed</param>
        public bool StartProcess(object key, string name, string comments, object argument, ProcessStartDelegate startDelegate, ProcessStartDelegate completionCallback)
        {
            lock (m_StartLock)
            {
                if (m_IsProcessing) return false;
                m_IsProcessing = true;
            }

            //default values
            Name = name;
            Comments = comments;
            ProcessKey = key;
            // Defaults for each run: with MaxProgress 100, Update(n) values read directly as
            // percent unless the task changes MaxProgress.
            MaxProgress = 100;
            Progress = 0;
            IsIndeterminate = false;
            IsCancelled = false;
            IsCancellable = false;

            // A new thread per run; IsBackground stays false, so an unfinished task keeps the
            // application alive.
            m_ProcessThread = new Thread(ProcessThread)
                                    {Name = "Valmebex Process Worker: " + name};
            // ProcessThread unpacks this array by position, so the order start, argument,
            // completion must stay as is.
            m_ProcessThread.Start(new object[] {startDelegate, argument, completionCallback});
            return true;
        }

        /// <summary>
        /// Provides a method of running a background process and not relying on a method of notifying completion.
        /// </summary>
        /// <param name="key">A reference for the calling process for accesing progress updates.</param>
        /// <param name="name">The name of the process to be displayed to the user.</param>
        /// <param name="comments">Any Comments to add displayable to the user</param>
        /// <param name="argument">A method of input to the background task</param>
        /// <param name="startDelegate">The process to be executed in the background.</param>
        public void StartProcess(object key,string name,string comments,object argument,ProcessStartDelegate startDelegate)
        {
            // The success flag is discarded; a call while already processing is ignored without
            // notice.
            StartProcess(key, name, comments, argument, startDelegate, null);
        }

        /// <summary>
        /// Updates the comments of a currently running process.
        /// </summary>
        /// <param name="newComments">New comments to display</param>
        public void Update(string newComments)
        {
            // Null keeps the current comments; an empty string clears them. Unlike the overload
            // with progress, this does not raise ProgressChanged.
            if (newComments != null) Comments = newComments;
            HasComments = !string.IsNullOrEmpty(Comments);
        }
        /// <summary>
        /// Updates the comments and progress of a currently running process.
        /// </summary>
        /// <param name="newProgress">New progress value</param>
        /// <param name="newComments">comments</param>
        public void Update(int newProgress, string newComments)
        {
            if (newComments != null) Comments = newComments;
            HasComments = !string.IsNullOrEmpty(Comments);
            // Set before raising ProgressChanged so handlers see the new Progress and percentage.
            Progress = newProgress;
            if (ProgressChanged != null) ProgressChanged(this);
        }

        /// <summary>
        /// Updates the progress of a currently running process.
        /// </summary>
        /// <param name="newProgress">New progress value</param>
        public void Update(int newProgress)
        {
            Update(newProgress, null);
        }

        //to allow additional code execution after process executed but before end event handler execute.
        public void SetPostProcess(Action postProcess)
        {
            // Runs only at the end of the next run, then is cleared; set it again for each run.
            m_InnerPostProcess = postProcess;
        }

        /// <summary>
        /// Runs on the worker thread, as does every event and callback it raises, including
        /// PropertyChanged.
        /// </summary>
        private void ProcessThread(object input)
        {

            object[] argsArray = input as object[];
            ProcessStartDelegate proc = argsArray[0] as ProcessStartDelegate;
            object argument = argsArray[1];
            ProcessStartDelegate onCompletion = argsArray[2] as ProcessStartDelegate;

            // The task, ProcessCompleted and the completion callback share this instance, so
            // anything the task puts in Output reaches them.
            ProcessWorkerOutputArgs args = new ProcessWorkerOutputArgs(ProcessKey);

            //set process event
            DateTime stopWatch = DateTime.Now;

            // Exceptions from the task are not caught here; everything after the task call runs
            // only if it returns.
            IsProcessing = true;
            if (ProcessStarted != null) ProcessStarted(this, argument);

            //start prcoess
            proc(this, argument, args);

            // Debug.WriteLine is compiled out of release builds.
            System.Diagnostics.Debug.WriteLine("Valmebex Process Worker: '{0}' completed in {1}.", Name, DateTime.Now.Subtract(stopWatch));

            //set default Vars
            Progress = 0;
            // State is cleared before the post-process and completion handlers, so they see an
            // empty Name, zero Progress and IsProcessing false, and may start the next run.
            Name = "";
            Comments = "";
            IsProcessing = false;

            //call post process if it exists
            if (m_InnerPostProcess != null)
            {
                // Runs before ProcessCompleted and the completion callback.
                m_InnerPostProcess();
                m_InnerPostProcess = null;  //discard it.
            }

            // The event fires before the callback passed to StartProcess.
            if (ProcessCompleted != null) ProcessCompleted(this, argument, args);

            //call complete delegate if set
            if (onCompletion != null) onCompletion(this, argument, args);


        }

        /// <summary>
        /// This function must be called before completion to update any values that have changed in the interim.
        /// Called when update value is called.
        /// </summary>
        void UpdateProgressPercentage()
        {
            // Guards the division: with MaxProgress 0 the result would be NaN or infinity. E.g.
            // Progress 50 of 200 gives 25.0; values are not clamped, so Progress above MaxProgress
            // exceeds 100.
            if (MaxProgress == 0)
            {
                ProgressPercentage = 0.0;
            }
            else
            {
                ProgressPercentage = ((double)Progress / (double)MaxProgress) * 100;
            }

            NotifyPropertyChanged("ProgressPercentage");
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Provides process output control for a process worker that is independant of DeltaLogger class
    /// </summary>
    public class ProcessWorkerOutputArgs
    {
        private object m_Output = null;
        private object m_ProcessKey = "";

        public object ProcessKey { get { return m_ProcessKey; } }

        /// <summary>
        /// Left null unless the task sets it.
        /// </summary>
        public object Output { get { return m_Output; } set { m_Output = value; } }

        /// <summary>
        /// The key is fixed at construction; ProcessThread passes the ProcessKey current at the
        /// start of the run.
        /// </summary>
        public ProcessWorkerOutputArgs(object key) { m_ProcessKey = key; }

    }

}
