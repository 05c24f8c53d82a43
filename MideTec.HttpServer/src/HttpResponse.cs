/*
 * Writes a reply through an HttpListenerResponse. ContentType and Charset are kept locally and
 * become a Content-Type header only when a Send overload runs, along with a wildcard CORS header.
 * Each Send writes the payload and closes the output stream, so one send finishes a response.
 * SendJson sets the type and calls the string Send. SendBasicUnauthenticated adds only an
 * authentication challenge header before closing.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace MideTec.HttpServer
{
    public class HttpResponse
    {
        private HttpListenerResponse _httpResponse;

        private string _contentType;
        private string _charset;

        public HttpResponse(HttpListenerResponse response)
        {
            _httpResponse = response;

            _contentType = "text/html";
            _charset = "utf-8";
        }

        public void Send(string data)
        {
            // Headers are added here and not in the setters, so set ContentType and Charset before
            // calling Send.
            _httpResponse.AppendHeader("Content-Type", GetContentTypeHeaderValue());
            _httpResponse.AppendHeader("Access-Control-Allow-Origin", "*");

            byte[] encodedData = Encoding.UTF8.GetBytes(data);

            _httpResponse.ContentEncoding = Encoding.UTF8;
            Stream output_stream = _httpResponse.OutputStream;
            try
            {
                // An HttpListenerException from the write or the close is swallowed, so the caller
                // gets no sign of the failure.
                output_stream.Write(encodedData, 0, encodedData.Length);
                output_stream.Close();
            }
            catch (System.Net.HttpListenerException)
            {
            }
        }

        public void Send(byte[] data)
        {
            _httpResponse.AppendHeader("Content-Type", GetContentTypeHeaderValue());
            _httpResponse.AppendHeader("Access-Control-Allow-Origin", "*");
            _httpResponse.ContentEncoding = Encoding.UTF8;
            Stream output_stream = _httpResponse.OutputStream;
            try
            {
                output_stream.Write(data, 0, data.Length);
                output_stream.Close();
            }
            catch (System.Net.HttpListenerException)
            {
            }
        }

        public void SendJson(string stringifyJson)
        {
            // This changes ContentType for later sends on this instance too.
            ContentType = "application/json";
            Send(stringifyJson);
        }
        public void SendBasicUnauthenticated()
        {
            // StatusCode is left unchanged here. Only this header is added before the stream
            // closes.
            _httpResponse.AddHeader("WWW-Authenticate", "Basic realm=\"Access to the staging site\"");
            try
            {
                _httpResponse.OutputStream.Close();
            }
            catch (System.Net.HttpListenerException)
            {
            }
        }
		
        public int StatusCode
        {
            get { return _httpResponse.StatusCode; }
            set { _httpResponse.StatusCode = value; }
        }

        public string ContentType
        {
            get
            {
                return _contentType;
            }
            set
            {
                _contentType = value;
            }
        }

        public string Charset
        {
            get
            {
                return _charset;
            }
            set
            {
                _charset = value;
            }
        }

        private string GetContentTypeHeaderValue()
        {
            // With the defaults this yields "text/html; charset=utf-8".
            return string.Format("{0}; charset={1}", _contentType, _charset);
        }
    }
}
