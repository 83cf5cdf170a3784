// Stand-in for the game's server: the two functions, the Realtime Database over REST and the bundle host, on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	public sealed class Reply
	{
		public int Status = 200;
		public string Type = "application/json; charset=utf-8";
		public byte[] Body;
		public string ETag;
		public string Note;

		public Reply(int _status, string _type, byte[] _body)
		{
			Status = _status;
			Type = _type;
			Body = _body;
		}

		public static Reply Text(int _status, string _text)
		{
			return new Reply(_status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(_text));
		}

		public static Reply Json(int _status, string _json)
		{
			return new Reply(_status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(_json));
		}
	}

	public static class Program
	{
		private static Database m_Database;
		private static BundleHost m_BundleHost;
		private static string m_FilesFolder;

		public static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		public static void Main(string[] _args)
		{
			if (_args.Length < 2)
			{
				Console.WriteLine("usage: GameServer <port> <dataFolder>");
				return;
			}

			int port = int.Parse(_args[0]);
			string dataFolder = Path.GetFullPath(_args[1]);
			Directory.CreateDirectory(dataFolder);
			m_Database = new Database(Path.Combine(dataFolder, "db.json"), Path.Combine(AppContext.BaseDirectory, "seed.json"));
			m_BundleHost = new BundleHost();
			m_FilesFolder = Path.Combine(AppContext.BaseDirectory, "files");

			var builder = WebApplication.CreateSlimBuilder();
			builder.Logging.ClearProviders();
			builder.WebHost.ConfigureKestrel(_options => _options.Listen(IPAddress.Loopback, port));
			var app = builder.Build();
			app.Run(Handle);
			app.Start();
			Console.WriteLine($"GameServer listening on http://127.0.0.1:{port}/ (data {dataFolder})");
			app.WaitForShutdown();
		}

		private static async Task Handle(HttpContext _context)
		{
			var request = _context.Request;
			Reply reply;
			try
			{
				reply = await Route(request);
			}
			catch (Exception _e)
			{
				reply = Reply.Text(400, _e.Message);
			}

			var response = _context.Response;
			response.StatusCode = reply.Status;
			response.ContentType = reply.Type;
			if (reply.ETag != null)
				response.Headers.ETag = reply.ETag;

			response.ContentLength = reply.Body.Length;
			await response.Body.WriteAsync(reply.Body);
			Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {request.Method} {request.Path}{request.QueryString} -> {reply.Status} {reply.Body.Length}B{reply.Note}");
		}

		private static async Task<Reply> Route(HttpRequest _request)
		{
			string path = _request.Path.Value ?? "/";
			if (path == "/getServerTime")
				return Reply.Text(200, Now().ToString());

			if (path == "/getAllUserData")
			{
				string uuid = _request.Query["UUID"];
				if (_request.HasFormContentType)
				{
					var form = await _request.ReadFormAsync();
					uuid = form["UUID"];
				}

				if (string.IsNullOrEmpty(uuid))
					return Reply.Text(400, "UUID missing");

				var reply = Reply.Json(200, m_Database.GetUser(uuid));
				reply.Note = $" UUID={uuid}";
				return reply;
			}

			string[] parts = path.Trim('/').Split('/');
			if (parts.Length == 3 && (parts[0] == "Android" || parts[0] == "iOS"))
			{
				byte[] bytes = m_BundleHost.GetFile(parts[2]);
				if (bytes == null)
					return Reply.Text(404, "no such bundle");

				string type = parts[2].EndsWith(".json") ? "application/json; charset=utf-8" : "application/octet-stream";
				return new Reply(200, type, bytes);
			}

			if (path.EndsWith(".json"))
			{
				string body;
				using (var reader = new StreamReader(_request.Body, Encoding.UTF8))
					body = await reader.ReadToEndAsync();

				string ifMatch = _request.Headers.IfMatch.Count == 0 ? null : _request.Headers.IfMatch.ToString();
				return m_Database.Handle(_request.Method, path.Substring(0, path.Length - ".json".Length), body, ifMatch);
			}

			string file = Path.Combine(m_FilesFolder, path.TrimStart('/'));
			if (_request.Method == "GET" && File.Exists(file))
				return new Reply(200, file.EndsWith(".png") ? "image/png" : "application/octet-stream", File.ReadAllBytes(file));

			return Reply.Text(404, "not found");
		}
	}
}
