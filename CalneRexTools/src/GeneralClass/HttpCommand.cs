/*
 * Sends a form-encoded POST of Command to Uri and returns the response body as text,
 * synchronously.
 */
using QuadaTra.MainClass;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace QuadaTra.GeneralClass
{
    class HttpCommand
    {
        string _uri;
        string _command;

        public string Uri
        {
            get
            {
                return _uri;
            }
            set
            {
                _uri = value;
            }
        }

        public string Command
        {
            get
            {
                return _command;
            }
            set
            {
                _command = value;
            }
        }
        /// <summary>
        /// Uri and Command must be set through the properties before POSTCommand is called.
        /// </summary>
        public HttpCommand()
        {

        }

        public HttpCommand(string uri, string command)
        {
            _uri = uri;
            _command = command;
        }

        /// <summary>
        /// The body is ASCII-encoded, so non-ASCII characters in Command become question marks.
        /// ContentLength is set before GetRequestStream opens the body.
        /// </summary>
        public string POSTCommand()
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(_uri);

            byte[] data = System.Text.Encoding.ASCII.GetBytes(_command);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            httpWebRequest.ContentLength = data.Length;
            using (Stream Newstream = httpWebRequest.GetRequestStream())
            {
                Newstream.Write(data, 0, data.Length);
            }

            // GetResponse throws WebException for error statuses and network failures, so callers
            // get exceptions rather than an error string.
            HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
            StreamReader receiveStream = new StreamReader(response.GetResponseStream());
            return receiveStream.ReadToEnd();
        }
    }
}
