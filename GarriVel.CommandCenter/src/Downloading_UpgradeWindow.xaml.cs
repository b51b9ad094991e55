/*
 * Downloads one file into the temp folder on its own thread, while a BackgroundWorker moves the
 * progress bar on a timer, and then closes the window. The two threads share only
 * _FinishDownloading and _succesfullydownloaded. The download thread sets both; the worker stops
 * looping once the first is true, and its completion handler reads the second to choose the final
 * label. The window starts this on load or from Start, and the owner afterwards reads
 * IsitDownloaded and DownloadedFile. Cancel asks for confirmation, stops both threads and closes
 * the window with the download marked as failed.
 */
using System;
using System.Windows;
using System.IO;
using System.ComponentModel;
using System.Threading;
using GarriVel.Tools;
using GarriVel.CommandCenter.Properties;


namespace GarriVel.CommandCenter
{
    public partial class Downloading_UpgradeWindow : Window
    {
        private string _destinationFile = "";
        private BackgroundWorker _workerUpdatingProgressBar;
        private Thread _ThreadDownloadingFile;
        private bool _succesfullydownloaded = false;
        private  readonly string _httpLocation;
        private bool _FinishDownloading = false;

        public bool IsitDownloaded
        {
            get { return _succesfullydownloaded; }
        }

      
        public string DownloadedFile
        {
            get { return _destinationFile; }
        }

        public Downloading_UpgradeWindow()
        {
            InitializeComponent();
            CancelButton.Content = GarriVel.CommandCenter.Properties.Resources.Cancel;
        }

        /// <summary>
        /// location must not be null. FileName is reduced to its bare file name when the download
        /// starts, so only that part of it matters.
        /// </summary>
        public Downloading_UpgradeWindow(string location, string FileName)
            : this()
        {
            if (location == null) throw new ArgumentNullException("location");        
            _httpLocation = location;                      
            _destinationFile = FileName;
        }

        private void StartWorker()
        {
            _workerUpdatingProgressBar = new BackgroundWorker();
            _workerUpdatingProgressBar.WorkerReportsProgress = true;
            _workerUpdatingProgressBar.WorkerSupportsCancellation = true;
            
            _workerUpdatingProgressBar.DoWork += (sender, args) => 
            {
                var worker = sender as BackgroundWorker;
                if (worker == null) return;

                int progress = 0;
                // Progress is not measured. It ticks every 300 ms, reporting 0, 1, 2 and so on,
                // and holds at 99 once reached (after about 30 seconds). It stays there until the
                // download finishes or cancellation is requested.
                while (!_FinishDownloading && !worker.CancellationPending)
                {
                    Thread.Sleep(300);
                    worker.ReportProgress(progress == 99 ? progress : progress++);                    
                }

                if (worker.CancellationPending)
                {
                    args.Cancel = true;
                }
            };
     
            _workerUpdatingProgressBar.ProgressChanged += (s, args) =>
                                                              {
                                                                  downloadprogressbar.Value = args.ProgressPercentage;
                                                              };

            // Runs on the thread that called RunWorkerAsync, here the UI thread, so it can touch
            // the controls. It resets the bar, then closes the window after DownloadingStop's
            // one-second pause.
            _workerUpdatingProgressBar.RunWorkerCompleted += (s, args) =>
            {
                downloadprogressbar.Value = 0;
                currentactionlab.Content = _succesfullydownloaded
                                               ? "Downloading Completed"
                                               : "Downloading Terminated";
                DownloadingStop();

            };

            _workerUpdatingProgressBar.RunWorkerAsync();
           
        }




        /// <summary>
        /// data must be a string array holding the URL and the destination path. Anything else
        /// returns at once, yet the finally block still sets _FinishDownloading, so the progress
        /// loop ends.
        /// </summary>
        private void StartDownloading(object data)
        {           
            try
            {

                _succesfullydownloaded = false;
                var model = data as string[];
                if (model == null || model.Length < 2) return;

                
                var objwebrequest = new HttpWebRequestDownload(model[0],null);
               
                if(objwebrequest.DownloadFile(model[1]))
                {
                    _succesfullydownloaded = true;
                }
             }
            catch (Exception ex)
            {
                string m=ex.Message;
            }
            finally
            {
                _FinishDownloading = true;
            }

            // On failure, the message box is shown from this download thread rather than the UI
            // thread.
            if (!_succesfullydownloaded)
            {             
                MessageBox.Show(GarriVel.CommandCenter.Properties.Resources.DownloadProcessFailed,
                                GarriVel.CommandCenter.Properties.Resources.AutomaticUpdateTitle, MessageBoxButton.OK, MessageBoxImage.Error);

            }
        }




        private void DownloadingStop()
        {

            Thread.Sleep(1000);
            this.Close();
        }

        private void StopAllWorkerThreads()
        {
            // The download thread is aborted only while it is still running.
            if (!_FinishDownloading && _ThreadDownloadingFile != null) _ThreadDownloadingFile.Abort();
            if (_workerUpdatingProgressBar != null) _workerUpdatingProgressBar.CancelAsync();
        }

        private void CancelDownloading(object sender, RoutedEventArgs e)
        {

            if (MsgBox.Show(GarriVel.CommandCenter.Properties.Resources.AutomaticUpdateTitle, GarriVel.CommandCenter.Properties.Resources.CancellingDowload,
                MsgBoxIcon.Question, MsgBoxButtons.YesNo, MsgBoxDefaultButton.No) == MsgBoxResult.Yes)
            {
                StopAllWorkerThreads();    
                _succesfullydownloaded = false;
                DownloadingStop();
            }



        }

        private void StartWorkerThreads()
        {
            StartWorker();                    
            string tempFolder = System.IO.Path.GetTempPath();
            // GetTempPath ends with a separator, so a file given as "C:\Data\fw.exe" becomes the
            // temp folder plus "fw.exe". This must happen before the thread starts, because the
            // thread receives the path at start and DownloadedFile reports the same value.
            _destinationFile = tempFolder + System.IO.Path.GetFileName(_destinationFile);
                            
            _ThreadDownloadingFile = new Thread(StartDownloading);
            _ThreadDownloadingFile.Start(new[] {_httpLocation, _destinationFile});
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            StartWorkerThreads();
        }

        private void waitingDownloadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            StartWorkerThreads();
        }
                  
    }
}
