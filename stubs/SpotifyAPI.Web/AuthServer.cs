// Stand-in for SpotifyAPI.Web.Auth: the local web server that receives the browser back from the
// sign-in page (an HttpListener on the callback address and port), and the helper that opens the
// browser. A request to the callback path with ?code= raises AuthorizationCodeReceived.
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace SpotifyAPI.Web
{
    /// <summary>What the sign-in page sent back.</summary>
    public class AuthorizationCodeResponse
    {
        public AuthorizationCodeResponse(string code)
        {
            Code = code;
        }

        public string Code { get; }

        public string State { get; set; }
    }
}

namespace SpotifyAPI.Web.Auth
{
    public class EmbedIOAuthServer : IDisposable
    {
        private readonly int _port;
        private HttpListener _listener;

        public EmbedIOAuthServer(Uri baseUri, int port)
        {
            BaseUri = baseUri;
            _port = port;
        }

        public Uri BaseUri { get; }

        public event Func<object, AuthorizationCodeResponse, Task> AuthorizationCodeReceived;

        public Task Start()
        {
            if (_listener == null)
            {
                _listener = new HttpListener();
                _listener.Prefixes.Add($"{BaseUri.Scheme}://{BaseUri.Host}:{_port}/");
                _listener.Start();
                _ = Listen(_listener);
            }

            return Task.CompletedTask;
        }

        public Task Stop()
        {
            HttpListener listener = _listener;
            _listener = null;
            listener?.Close();
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            Stop();
        }

        private async Task Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }

                string code = context.Request.Url?.AbsolutePath == BaseUri.AbsolutePath ? context.Request.QueryString["code"] : null;
                string error = context.Request.QueryString["error"];
                byte[] page = Encoding.UTF8.GetBytes(code != null
                    ? "<html><body>Signed in. You can close this window.</body></html>"
                    : $"<html><body>Sign-in failed: {WebUtility.HtmlEncode(error ?? "no code")}</body></html>");
                context.Response.StatusCode = code != null ? 200 : 400;
                context.Response.ContentType = "text/html; charset=utf-8";
                await context.Response.OutputStream.WriteAsync(page);
                context.Response.Close();

                // An error query only gets the 400 page in this stub and no event reports it,
                // whereas the library's server raises its ErrorReceived event for it.
                Func<object, AuthorizationCodeResponse, Task> handlers = AuthorizationCodeReceived;
                if (code != null && handlers != null)
                {
                    var response = new AuthorizationCodeResponse(code) { State = context.Request.QueryString["state"] };
                    foreach (Func<object, AuthorizationCodeResponse, Task> handler in handlers.GetInvocationList())
                    {
                        await handler(this, response);
                    }
                }
            }
        }
    }

    public static class BrowserUtil
    {
        /// <summary>Opens the address in the default browser.</summary>
        public static void Open(Uri uri)
        {
            Process.Start(new ProcessStartInfo(uri.ToString()) { UseShellExecute = true });
        }
    }
}
