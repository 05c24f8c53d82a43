// Stand-in for a BSP camera (a device): it performs the commands that the service sends to
// http://its-address/cgi-bin/senddata.cgi, keeps the light and the mode, and answers "200 OK".
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace Devices
{
    public class CameraStandIn
    {
        private readonly HttpListener _listener = new HttpListener();

        public CameraStandIn(IPAddress address)
        {
            _listener.Prefixes.Add(string.Format("http://{0}:80/", address));
        }

        public bool Light { get; private set; }
        public int Mode { get; private set; }
        public int Reboots { get; private set; }
        public int Wipes { get; private set; }

        public void Start()
        {
            _listener.Start();
            new Thread(Run) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void Run()
        {
            while (_listener.IsListening)
            {
                try
                {
                    var context = _listener.GetContext();
                    var done = context.Request.Url.AbsolutePath == "/cgi-bin/senddata.cgi" && Perform(context.Request.QueryString);
                    context.Response.StatusCode = done ? 200 : 400;
                    var body = Encoding.ASCII.GetBytes(done ? "200 OK" : "400 Bad Request");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private bool Perform(System.Collections.Specialized.NameValueCollection query)
        {
            var command = string.Join("&", query["cmd"], query["func"], query["value1"], query["value2"]);
            switch (command)
            {
                case "RebootDevice&&&":
                    Reboots++;
                    return true;
                case "ptz&AD&SA&WIPER":
                    Wipes++;
                    return true;
                case "ptz&AD&SA&LIGHT":
                case "ptz&AD&CA&LIGHT":
                    Light = query["value1"] == "SA";
                    return true;
                case "isp&DN&0&":
                case "isp&DN&1&":
                case "isp&DN&2&":
                    Mode = int.Parse(query["value1"]);
                    return true;
                default:
                    return false;
            }
        }
    }
}
