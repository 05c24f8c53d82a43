/*
 * Wraps an HttpListener as a small web server. Get and Post store handlers under "METHOD path/"
 * keys, BasicAuth stores path prefixes with a credentials check, and Static sets a file folder;
 * Listen then accepts requests on a background thread and gives each to Handle on its own thread.
 * Handle checks the Basic prefixes first, then looks for the exact route, and otherwise falls back
 * to SendStaticFile. A failing handler becomes a 500 if the status can still be set, and the
 * response is closed in every case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace MideTec.HttpServer
{
    /// <summary>
    /// Routes requests by method and path to handlers; a GET that matches no route is served from the
    /// static folder. Routes are written without the leading slash and with one trailing slash.
    /// </summary>
    public class HttpServer
    {
        private HttpListener _listener;

        private Dictionary<string, Action<HttpRequest, HttpResponse>> _routes;
        private List<KeyValuePair<string, Func<string, string, bool>>> _basicAuthPaths;
        /// <summary>
        /// Stays null until Static is called; until then every request that matches no route gets
        /// 404.
        /// </summary>
        private string _staticPath;

        public HttpServer(string host, int port)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(string.Format("http://{0}:{1}/", host, port));

            _routes = new Dictionary<string, Action<HttpRequest, HttpResponse>>();
            _basicAuthPaths = new List<KeyValuePair<string, Func<string, string, bool>>>();
        }

        public void Get(string path, Action<HttpRequest, HttpResponse> handler)
        {
            // The key uses the same "METHOD path" form that Handle builds, so Get("api/state/", h)
            // answers both /api/state and /api/state/. Registering the same method and path again
            // replaces the earlier handler.
            _routes["GET " + path] = handler;
        }

        public void Post(string path, Action<HttpRequest, HttpResponse> handler)
        {
            _routes["POST " + path] = handler;
        }

        /// <summary>
        /// Every request whose path begins with the given path must carry Basic credentials that
        /// the check accepts.
        /// </summary>
        public void BasicAuth(string path, Func<string, string, bool> check)
        {
            // A list rather than a dictionary, so one prefix may be added several times and every
            // check must pass. The prefix is matched with StartsWith, so "admin" would also cover
            // "administrator/", while "admin/" would not.
            _basicAuthPaths.Add(new KeyValuePair<string, Func<string, string, bool>>(path, check));
        }

        /// <summary>
        /// The folder is taken under the program's base folder.
        /// </summary>
        public void Static(string folder)
        {
            // BaseDirectory does not depend on the working folder, so a relative folder resolves
            // the same wherever the process was started.
            _staticPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);
        }

        /// <summary>
        /// Starts listening and returns; each request is handled on its own thread, so a handler
        /// that waits on a device holds neither the others nor the thread pool.
        /// </summary>
        public void Listen()
        {
            // Start throws here, on the caller's thread, if the prefix cannot be registered. No
            // accept thread exists yet at that point.
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    try
                    {
                        var context = _listener.GetContext();
                        // The handler threads run in the background, so open requests do not keep
                        // the process alive after the foreground threads end.
                        new Thread(() => Handle(context)) { IsBackground = true }.Start();
                    }
                    catch (HttpListenerException)
                    {
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            // A GetContext call that is blocked then throws; the accept loop swallows the error
            // and ends once IsListening is false. Requests already handed to their threads keep
            // running.
            _listener.Stop();
        }

        private void Handle(HttpListenerContext context)
        {
            var response = new HttpResponse(context.Response);
            try
            {
                var request = new HttpRequest(context.Request);
                // The path is normalized to no leading slash and one trailing slash: "/api/state"
                // and "/api/state/" both give "api/state/", and "/" gives "/". The query string is
                // not part of AbsolutePath.
                var path = context.Request.Url.AbsolutePath.Trim('/') + "/";

                // The prefixes are checked in the order they were added. The first one that
                // matches and fails its check answers 401 before any route or file is reached.
                foreach (var basicAuth in _basicAuthPaths)
                {
                    if (path.StartsWith(basicAuth.Key) && !IsAuthorized(context.Request, basicAuth.Value))
                    {
                        response.StatusCode = (int)HttpStatusCode.Unauthorized;
                        response.SendBasicUnauthenticated();
                        return;
                    }
                }

                Action<HttpRequest, HttpResponse> handler;
                if (_routes.TryGetValue(context.Request.HttpMethod + " " + path, out handler))
                {
                    handler(request, response);
                }
                else
                {
                    // An unmatched POST also ends here and gets 404, because SendStaticFile serves
                    // only GET.
                    SendStaticFile(context.Request, response);
                }
            }
            catch (Exception)
            {
                // An exception that escapes a thread would end the process, so a failure to set
                // the status, for example after output has begun, is swallowed here as well.
                try
                {
                    response.StatusCode = (int)HttpStatusCode.InternalServerError;
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                try
                {
                    // This runs on every path, including the 401 return, so each response is
                    // closed exactly once by the server.
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private bool IsAuthorized(HttpListenerRequest request, Func<string, string, bool> check)
        {
            var header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic "))
            {
                return false;
            }

            try
            {
                // The six characters of "Basic " are cut off before decoding. The split is at the
                // first colon, so "user:pa:ss" gives the name "user" and the password "pa:ss".
                // Text with no colon gives false, and bad base64 throws FormatException, which
                // also gives false.
                var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                var separator = credentials.IndexOf(':');
                return separator >= 0 && check(credentials.Substring(0, separator), credentials.Substring(separator + 1));
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private void SendStaticFile(HttpListenerRequest request, HttpResponse response)
        {
            // A request for "/" trims to an empty name, so the path is the static folder itself;
            // File.Exists is false for a folder, so the answer is 404.
            var filePath = _staticPath == null || request.HttpMethod != "GET" ? null
                : Path.Combine(_staticPath, request.Url.AbsolutePath.TrimStart('/'));

            if (filePath == null || !File.Exists(filePath))
            {
                response.StatusCode = (int)HttpStatusCode.NotFound;
                response.Send(string.Empty);
                return;
            }

            // The extension is lowercased first, so ".HTML" is still sent as text/html. Any other
            // extension gets application/octet-stream.
            switch (Path.GetExtension(filePath).ToLower())
            {
                case ".html":
                    response.ContentType = "text/html";
                    break;
                case ".css":
                    response.ContentType = "text/css";
                    break;
                case ".js":
                    response.ContentType = "application/javascript";
                    break;
                default:
                    response.ContentType = "application/octet-stream";
                    break;
            }
            // The whole file is read into memory before it is sent.
            response.Send(File.ReadAllBytes(filePath));
        }
    }
}
