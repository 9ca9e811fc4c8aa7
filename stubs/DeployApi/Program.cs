// Stand-in for the units' deploy web API (a server that can't be had): an HttpListener on 127.0.0.1 that
// answers api/API/GetDeploy (GET with cjbh and dw in the query, or POST with them in a JSON body) with
// {"SIGN":..,"MESSAGE":..} from the Deploy entries of servers.json (CJBH, DW, MESSAGE).
// Usage: DeployApi.exe <port> [data folder, default StubData beside it]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DeployApi
{
    static class Program
    {
        static void Main(string[] args)
        {
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StubData");
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", int.Parse(args[0])));
            listener.Start();
            Console.WriteLine("listening");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context, data);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private static void Answer(HttpListenerContext context, string data)
        {
            if (context.Request.Url.AbsolutePath.TrimEnd('/') != "/api/API/GetDeploy")
            {
                context.Response.StatusCode = 404;
                return;
            }
            string cjbh = context.Request.QueryString["cjbh"], dw = context.Request.QueryString["dw"];
            if (context.Request.HttpMethod == "POST")
            {
                JObject body = JObject.Parse(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd());
                cjbh = (string)body["cjbh"];
                dw = (string)body["dw"];
            }
            JObject servers = JObject.Parse(File.ReadAllText(Path.Combine(data, "servers.json")));
            JToken deploy = servers["Deploy"].FirstOrDefault(d => (string)d["CJBH"] == cjbh && (string)d["DW"] == dw);
            string answer = JsonConvert.SerializeObject(deploy == null
                ? new { SIGN = false, MESSAGE = string.Format("单位{0}未部署插件{1}", dw, cjbh) }
                : new { SIGN = true, MESSAGE = (string)deploy["MESSAGE"] });
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
