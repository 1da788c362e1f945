// Stand-in for the game's server: the HTTP side. Listens on 127.0.0.1, reads the posted "payload" form field, answers it through Handlers and keeps the session cookie.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using BMNet;

namespace GameServer
{
	public class Server
	{
		// The name of the session cookie the client keeps and sends back.
		public const string CookieName = "IRE_SESSION";

		// Where the client downloads its asset bundles (Res_CheckVersion.file_url); null gives http://127.0.0.1:PORT/bundles/.
		public string FileUrl;

		// The file that keeps the accounts between runs; null keeps them in memory only.
		public string StateFile;

		HttpListener listener;
		Thread loop;
		Handlers handlers;
		readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

		// What answers the requests, with the accounts it keeps (null until started).
		public Handlers Handlers
		{
			get { return handlers; }
		}

		// The address the client posts to, e.g. http://127.0.0.1:5123/ (null until started).
		public string Url { get; private set; }

		// Starts listening on 127.0.0.1 (port 0: a free port) and answering; returns the address.
		public string Start(int port = 0)
		{
			for (int attempt = 0; listener == null; attempt++)
			{
				int tried = port != 0 ? port : FreePort();
				HttpListener candidate = new HttpListener();
				candidate.Prefixes.Add("http://127.0.0.1:" + tried + "/");
				try
				{
					candidate.Start();
					listener = candidate;
					Url = "http://127.0.0.1:" + tried + "/";
				}
				catch (HttpListenerException)
				{
					candidate.Close();
					if (port != 0 || attempt >= 10)
						throw;
				}
			}

			handlers = new Handlers(GameData.Load(), FileUrl ?? Url + "bundles/", StateFile);
			loop = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
			loop.Start();
			return Url;
		}

		public void Stop()
		{
			if (listener == null)
				return;
			listener.Close();
			loop.Join();
			listener = null;
			Url = null;
		}

		static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		// One request at a time, as the client sends them.
		void Listen()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;	// closed by Stop
				}

				try
				{
					Serve(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("GameServer: " + e);
					try
					{
						context.Response.StatusCode = 500;
						context.Response.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		void Serve(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;

			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();

			string payload = FormField(request.ContentType, body, "payload");
			PurePacket packet = null;
			if (payload != null)
			{
				try
				{
					packet = PurePacket.Deserialize(payload);
				}
				catch (Exception)
				{
					packet = null;
				}
			}
			if (packet == null)
			{
				response.StatusCode = 400;
				response.Close();
				return;
			}

			Session session = FindSession(request.Headers["Cookie"]);
			if (session == null)
			{
				session = new Session(Guid.NewGuid().ToString("N"));
				sessions.Add(session.Id, session);
				response.AppendHeader("Set-Cookie", CookieName + "=" + session.Id + "; Path=/");
			}

			byte[] answer = Encoding.UTF8.GetBytes(handlers.Answer(session, packet).Serialize());
			response.ContentType = "application/json; charset=utf-8";
			response.ContentLength64 = answer.Length;
			response.OutputStream.Write(answer, 0, answer.Length);
			response.Close();
		}

		// The session named by the Cookie header ("IRE_SESSION=id; Path=/" as the client sends it back), or null.
		Session FindSession(string cookieHeader)
		{
			if (string.IsNullOrEmpty(cookieHeader))
				return null;
			foreach (string part in cookieHeader.Split(';', ','))
			{
				string[] pair = part.Split('=', 2);
				Session session;
				if (pair.Length == 2 && pair[0].Trim() == CookieName && sessions.TryGetValue(pair[1].Trim(), out session))
					return session;
			}
			return null;
		}

		// A field of a posted form, url-encoded or multipart; null when it is not there.
		static string FormField(string contentType, string body, string name)
		{
			contentType = contentType ?? "";
			int boundaryAt = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && boundaryAt >= 0)
			{
				string boundary = "--" + contentType.Substring(boundaryAt + "boundary=".Length).Trim('"', ' ');
				foreach (string part in body.Split(boundary))
				{
					int headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
					if (headerEnd < 0)
						continue;
					if (!Regex.IsMatch(part.Substring(0, headerEnd), "name=\"?" + Regex.Escape(name) + "\"?(;|\\r|$)", RegexOptions.IgnoreCase))
						continue;
					string value = part.Substring(headerEnd + 4);
					return value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
				}
				return null;
			}

			foreach (string pair in body.Split('&'))
			{
				string[] kv = pair.Split('=', 2);
				if (kv.Length == 2 && WebUtility.UrlDecode(kv[0]) == name)
					return WebUtility.UrlDecode(kv[1]);
			}
			return null;
		}
	}
}
