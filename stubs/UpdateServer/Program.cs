// Stand-in for the update server, which can't be had. It answers WpfExpander's version check
// (GET /cgi-bin/cscgi.pl?f=vchk&p=<product>&...) from products.txt beside it, with
// <p>version</p><p>address</p>; an unknown product or request gets 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UpdateServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
            Dictionary<string, string> products = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "products.txt")))
            {
                string[] fields = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 3 && !fields[0].StartsWith("#"))
                    products[fields[0]] = "<p>" + fields[1] + "</p><p>" + fields[2] + "</p>";
            }

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Serving the version check on " + prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerRequest request = context.Request;
                string body = null;
                if (request.HttpMethod == "GET" && request.Url.AbsolutePath == "/cgi-bin/cscgi.pl" && request.QueryString["f"] == "vchk")
                    products.TryGetValue(request.QueryString["p"] ?? "", out body);
                byte[] data = Encoding.UTF8.GetBytes(body ?? "not found");
                context.Response.StatusCode = body != null ? 200 : 404;
                context.Response.ContentType = "text/html";
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }
    }
}
