// Stand-in for the collector's website, which no machine here can reach: the REST API that CapPerformer's
// ConnectWithWebsiteService calls under {address}/api/{api version}/, keeping what it is sent in memory.
// Start: CollectorWebsite.exe <address, e.g. http://127.0.0.1:5080/> <user name> <password>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Common.Dtos;
using Common.Utils;
using Newtonsoft.Json;

namespace CollectorWebsite
{
    public class Website
    {
        private static readonly Regex ApiPath = new Regex(@"/api/[^/]+/(\w+/\w+)$");

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _username;
        private readonly string _password;
        private readonly List<CollectionCapDto> _caps = new List<CollectionCapDto>();
        private string _token;

        public Website(string address, string username, string password)
        {
            _listener.Prefixes.Add(address.TrimEnd('/') + "/");
            _username = username;
            _password = password;
        }

        public CollectionMenuEntryDto Catalogs { get; private set; }

        public WebsiteInformationDto Information { get; private set; }

        public static void Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: CollectorWebsite <address> <user name> <password>");
                return;
            }

            new Website(args[0], args[1], args[2]).Start();
            Console.WriteLine($"The collector's website stand-in listens on {args[0]}");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Stop() => _listener.Close();

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                try
                {
                    Answer(context);
                }
                catch (Exception exception)
                {
                    Reply(context, 500, exception.Message);
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var route = ApiPath.Match(request.Url.AbsolutePath).Groups[1].Value;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            if (route == "Authentication/Authenticate")
            {
                var user = JsonConvert.DeserializeObject<UserDto>(body);
                if (user?.Username != _username || user.Password != _password)
                {
                    Reply(context, 401, "Wrong user name or password");
                    return;
                }

                _token = Guid.NewGuid().ToString("N");
                Reply(context, 200, JsonConvert.SerializeObject(new UserDto { Username = user.Username, Token = _token }), "application/json");
                return;
            }

            if (_token == null || request.Headers["Authorization"] != "Bearer " + _token)
            {
                Reply(context, 401, "Unauthorized");
                return;
            }

            switch (route)
            {
                case "Collection/GetAllCaps":
                    Reply(context, 200, JsonConvert.SerializeObject(_caps), "application/json");
                    break;
                case "Collection/AddOrUpdateCap":
                    var cap = JsonConvert.DeserializeObject<CollectionCapDto>(body);
                    cap.Path = CapPathHelper.UnifyPath(cap.Path);
                    var index = _caps.FindIndex(x => SameCap(x, cap));
                    if (index >= 0) _caps[index] = cap;
                    else _caps.Add(cap);
                    Reply(context, 200, index >= 0 ? "Updated" : "Added");
                    break;
                case "Collection/DeleteCap":
                    var deleted = JsonConvert.DeserializeObject<CollectionCapDto>(body);
                    deleted.Path = CapPathHelper.UnifyPath(deleted.Path);
                    Reply(context, 200, _caps.RemoveAll(x => x.CheckSum == deleted.CheckSum && x.Path == deleted.Path
                        && x.FileName == deleted.FileName) > 0 ? "Deleted" : "Not found");
                    break;
                case "Collection/UpdateCatalogs":
                    Catalogs = JsonConvert.DeserializeObject<CollectionMenuEntryDto>(body);
                    Reply(context, 200, "Updated");
                    break;
                case "Collection/UpdateWebsiteInformation":
                    Information = JsonConvert.DeserializeObject<WebsiteInformationDto>(body);
                    Reply(context, 200, "Updated");
                    break;
                default:
                    Reply(context, 404, "Not found");
                    break;
            }
        }

        private static bool SameCap(CollectionCapDto stored, CollectionCapDto sent)
        {
            return stored.CheckSum == sent.CheckSum || (stored.Path == sent.Path && stored.FileName == sent.FileName);
        }

        private static void Reply(HttpListenerContext context, int status, string text, string contentType = "text/plain")
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
