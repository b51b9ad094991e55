/*
 * Downloads one file from an HTTP address to disk with WebClient and passes credentials along when
 * they are given. The address comes from the constructor or from a later Init, which also marks
 * the state InProcess; a successful DownloadFile marks it Completed.
 */
using System;
using System.Net;
using System.Net.Cache;
using System.Web;

namespace GarriVel.CommandCenter
{
    public class HttpWebRequestDownload
    { 
        public enum ReadyState
        {
            Uninitialized = 1,
            Loaded = 2,
            InProcess = 3,
            Completed = 4
        }


        private String webLocation;
        /// <summary>
        /// Holds 0, which matches no named state, until Init or a successful download assigns it.
        /// </summary>
        public ReadyState CurrentState;

        NetworkCredential nc;
        HttpWebRequest httpWebRequest;

        public HttpWebRequestDownload(String httpAddress, NetworkCredential networkcredentials)
        {
            if (networkcredentials != null)
            {
                nc = networkcredentials;
            }
            webLocation = httpAddress;

        }

        public void Init(String address)
        {
            webLocation = address;
            CurrentState = ReadyState.InProcess;
        }


        /// <summary>
        /// Returns true only on success; any failure is rethrown to the caller and never turns into
        /// a false result.
        /// </summary>
        public bool DownloadFile(String destinationFileName)
        {
            bool isdownloaded = false;
            try
            {
                WebClient webClient = new WebClient();
                webClient.Credentials = nc;
                webClient.DownloadFile(webLocation, destinationFileName);
                isdownloaded = true;
                CurrentState = ReadyState.Completed;
                
            }
            catch (Exception ex)
            {
               string exception= ex.Message;
               throw ex;
            }

            return isdownloaded;
        }
       

    }
}
