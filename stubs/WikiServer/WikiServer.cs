// Stand-in for the @wiki server that WikiUploader creates pages on, which no machine here reaches.
// It answers the new-page form, the edit form and its post, and the created pages, keeping them
// in memory for its life. It takes proxy-style requests, so the program reaches it through
// http_proxy (or WebRequest.DefaultWebProxy) with the wiki's own addresses left as they are.
// Start: mono WikiServer.exe PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace WikiServer
{
	public class WikiServer
	{
		HttpListener listener = new HttpListener();
		HashSet<string> sessions = new HashSet<string>();
		// "wiki/page name" to the seed handed out with its edit form, and to its page's path.
		Dictionary<string, string> seeds = new Dictionary<string, string>();
		Dictionary<string, string> pagePaths = new Dictionary<string, string>();
		Dictionary<string, string> sources = new Dictionary<string, string>();

		static void Main(string[] args)
		{
			new WikiServer().Start(int.Parse(args[0]));
			Console.WriteLine("wiki stand-in on port " + args[0]);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start(int port)
		{
			this.listener.Prefixes.Add("http://*:" + port + "/");
			this.listener.Start();
			Thread thread = new Thread(this.Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			this.listener.Close();
		}

		void Serve()
		{
			while (this.listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = this.listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				using (HttpListenerResponse response = context.Response)
				{
					this.Answer(context.Request, response);
				}
			}
		}

		void Answer(HttpListenerRequest request, HttpListenerResponse response)
		{
			// Through a proxy the request line holds the whole address, which Url gives with this port.
			Uri url = new Uri(request.Url, request.RawUrl);
			// The path is /wiki/new, /wiki/save or /wiki/pages/N.html. The new-page form is sent back
			// to /wiki/new with cmd=new, which asks for the edit form of the page it names.
			string[] path = url.AbsolutePath.Trim('/').Split(new char[] { '/' }, 2);
			string site = url.GetLeftPart(UriPartial.Authority) + "/" + path[0] + "/";
			string action = path.Length > 1 ? path[1] : "";
			var query = HttpUtility.ParseQueryString(url.Query, Encoding.UTF8);
			if (action == "new" && query["cmd"] != "new")
			{
				string session = Guid.NewGuid().ToString("N");
				this.sessions.Add(session);
				Write(response, "<form action=\"" + site + "new\" method=\"get\">" + Input("PHPSESSID", session)
					+ Input("cmd", "new") + "<input name=\"newpage\" /></form>");
			}
			else if (action == "new")
			{
				string name = query["newpage"];
				string key = path[0] + "/" + name;
				if (String.IsNullOrEmpty(name) || !this.sessions.Contains(query["PHPSESSID"] ?? "")
				 || this.pagePaths.ContainsKey(key))
				{
					Write(response, "<p>" + HttpUtility.HtmlEncode(name) + " は作成できません。</p>");
					return;
				}
				string seed = Guid.NewGuid().ToString("N");
				this.seeds[key] = seed;
				Write(response, "<form id=\"edit_form\" action=\"" + site + "save\" method=\"post\">"
					+ Input("pagename", name) + Input("seed", seed) + "<textarea name=\"source\"></textarea></form>");
			}
			else if (action == "save" && request.HttpMethod == "POST")
			{
				string body = new StreamReader(request.InputStream, Encoding.ASCII).ReadToEnd();
				var form = HttpUtility.ParseQueryString(body, Encoding.UTF8);
				string key = path[0] + "/" + form["pagename"];
				string seed;
				if (!this.seeds.TryGetValue(key, out seed) || seed != form["seed"])
				{
					response.StatusCode = 403;
					return;
				}
				// The seed stays good, so a post the uploader retries lands on the same page.
				string page;
				if (!this.pagePaths.TryGetValue(key, out page))
				{
					page = "/" + path[0] + "/pages/" + (this.sources.Count + 1) + ".html";
					this.pagePaths[key] = page;
				}
				this.sources[page] = form["source"] ?? "";
				response.Redirect(url.GetLeftPart(UriPartial.Authority) + page);
			}
			else if (this.sources.ContainsKey(url.AbsolutePath))
			{
				Write(response, this.sources[url.AbsolutePath], "text/plain");
			}
			else
			{
				response.StatusCode = 404;
			}
		}

		static string Input(string name, string value)
		{
			return "<input type=\"hidden\" name=\"" + name + "\" value=\"" + HttpUtility.HtmlAttributeEncode(value) + "\" />";
		}

		static void Write(HttpListenerResponse response, string text, string type = "text/html")
		{
			byte[] data = Encoding.UTF8.GetBytes(type == "text/html" ? "<html><body>" + text + "</body></html>" : text);
			response.ContentType = type + "; charset=UTF-8";
			response.ContentLength64 = data.Length;
			response.OutputStream.Write(data, 0, data.Length);
		}
	}
}
