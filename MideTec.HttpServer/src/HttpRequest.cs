/*
 * Wraps an HttpListenerRequest in a read-only snapshot. The constructor reads the whole body as
 * UTF-8 text at once and keeps the query collection and URL, which the three properties return
 * unchanged.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace MideTec.HttpServer
{
    public class HttpRequest
    {
        string body;
        NameValueCollection queryString;
        Uri url;

        public HttpRequest(HttpListenerRequest request)
        {
            // The body is read here, and GetBody closes the input stream, so it can be read only
            // once per request.
            body = GetBody(request);
            queryString = request.QueryString;
            url = request.Url;
        }

        public NameValueCollection QueryParameters
        {
            get
            {
                return queryString;
            }
        }

        public string Body
        {
            get
            {
                return body;
            }
        }

        public Uri Url
        {
            get
            {
                return url;
            }
        }

        private string GetBody(HttpListenerRequest request)
        {
            Stream input_stream = request.InputStream;
            StringBuilder body_data_builder = new StringBuilder();
            // The decoder keeps the bytes of a UTF-8 character split across two 1024-byte reads
            // and finishes it on the next call.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            byte[] chunk_bytes = new byte[1024];
            // Sized for the worst case of one full chunk, so a single decode always fits.
            char[] chunk_chars = new char[Encoding.UTF8.GetMaxCharCount(chunk_bytes.Length)];
            int bytes_read;
            while((bytes_read = input_stream.Read(chunk_bytes, 0, chunk_bytes.Length)) > 0)
            {
                int chars_decoded = decoder.GetChars(chunk_bytes, 0, bytes_read, chunk_chars, 0);
                body_data_builder.Append(chunk_chars, 0, chars_decoded);
            }
            input_stream.Close();
            return body_data_builder.ToString();
        }
    }
}
