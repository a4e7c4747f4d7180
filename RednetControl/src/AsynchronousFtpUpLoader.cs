using System;
using System.Net;
using System.Threading;
using System.IO;

namespace RednetControl
{
    public class FtpState
    {
        private ManualResetEvent wait;
        private FtpWebRequest request;
        private string fileName;
        private Exception operationException = null;
        string status;

        private long _PercentWritten;
        public long PercentWritten
        {
            get { return _PercentWritten; }
            set { _PercentWritten = value; }
        }

        private FtpStatus _Status;
        public FtpStatus Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        public FtpState()
        {
            wait = new ManualResetEvent(false);
            Status = FtpStatus.InProgress;
        }

        public enum FtpStatus
        {
            InProgress = 0,
            Completed = 1,
            Failed = 2
        }

        public ManualResetEvent OperationComplete
        {
            get { return wait; }
        }

        public FtpWebRequest Request
        {
            get { return request; }
            set { request = value; }
        }
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
        public Exception OperationException
        {
            get { return operationException; }
            set { operationException = value; }
        }
        public string StatusDescription
        {
            get { return status; }
            set { status = value; }
        }

    }

    public class AsynchronousFtpUpLoader
    {
        /// <summary>
        /// Uploads the specified file to an FTP server
        /// </summary>
        /// <param name="SrcFile"></param>
        /// <param name="DstFile"></param>
        /// <returns></returns>
        public static FtpState Upload(string SrcFile, string DstFile)
        {

            Uri targetUri = new Uri(DstFile);

            FtpState state = new FtpState();
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(targetUri);
            request.Method = WebRequestMethods.Ftp.UploadFile;

            request.Credentials = new NetworkCredential ("root", "FTP_PASSWORD_PLACEHOLDER");

            // Store the request in the object that we pass into the
            // asynchronous operations.
            state.Request = request;
            state.FileName = SrcFile;

            request.BeginGetRequestStream(new AsyncCallback(EndGetStreamCallback), state);

            return state;
        }

        /// <summary>
        /// Writes the file to the request stream once the connection to the FTP device is open
        /// </summary>
        /// <param name="ar"></param>
        private static void EndGetStreamCallback(IAsyncResult ar)
        {
            FtpState state = (FtpState)ar.AsyncState;
            Stream requestStream = null;
            FileStream stream = null;
            // End the asynchronous call to get the request stream.
            try
            {
                requestStream = state.Request.EndGetRequestStream(ar);
                // Copy the file contents to the request stream.
                const int bufferLength = 32768;
                byte[] buffer = new byte[bufferLength];
                long count = 0;
                int readBytes = 0;
                stream = File.OpenRead(state.FileName);
                long Length = stream.Length;
                do
                {
                    readBytes = stream.Read(buffer, 0, bufferLength);
                    requestStream.Write(buffer, 0, readBytes);
                    count += readBytes;
                    if (Length > 0)
                        state.PercentWritten = (count * 100 / Length);
                }
                while (readBytes != 0);
                requestStream.Close();
                stream.Close();
                state.Request.BeginGetResponse(new AsyncCallback(EndGetResponseCallback), state);
            }
            catch (Exception e)
            {
                Console.WriteLine("Could not get the request stream.");
                // Abort ends the connection, and with it the request stream.
                if (stream != null)
                    stream.Close();
                state.Request.Abort();
                state.OperationException = e;
                state.Status = FtpState.FtpStatus.Failed;
                state.OperationComplete.Set();
            }
        }

        /// <summary>
        /// End the connection once the data has been completed
        /// </summary>
        /// <param name="ar"></param>
        private static void EndGetResponseCallback(IAsyncResult ar)
        {
            FtpState state = (FtpState)ar.AsyncState;
            FtpWebResponse response = null;
            try
            {
                response = (FtpWebResponse)state.Request.EndGetResponse(ar);
                response.Close();
                state.StatusDescription = response.StatusDescription;
                // Signal the main application thread that 
                // the operation is complete.
                state.Status = FtpState.FtpStatus.Completed;
                state.OperationComplete.Set();
            }
            // Return exceptions to main application thread.
            catch (Exception e)
            {
                Console.WriteLine("Error getting response.");
                state.OperationException = e;
                state.Status = FtpState.FtpStatus.Failed;
                state.OperationComplete.Set();
            }
        }
    }
}
