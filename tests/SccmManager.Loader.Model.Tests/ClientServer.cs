/*
 * Serves a folder's files over HTTP on loopback. The constructor finds a free port by binding a
 * TcpListener to port 0, releases it, starts an HttpListener on that port and runs Serve on the
 * thread pool. Serve maps each request's unescaped path into Folder, answers with the file's bytes
 * or a 404, and returns once Dispose closes the listener and GetContextAsync throws.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace SccmManager.Loader.Model.Tests
{
	/// <summary>
	/// Static HTTP server on 127.0.0.1 with a free port that serves the files of a folder
	/// </summary>
	internal sealed class ClientServer : IDisposable
	{
		private readonly HttpListener m_listener = new HttpListener();

		public string Folder { get; }

		public string Host { get; }

		public ClientServer(string folder)
		{
			Folder = folder;
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Host = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			m_listener.Prefixes.Add($"http://{Host}/");
			m_listener.Start();
			Task.Run(Serve);
		}

		private async Task Serve()
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await m_listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}

				// A request for /client/client.yml reads <Folder>/client/client.yml; TrimStart
				// keeps Path.Combine from treating the path as rooted.
				string file = Path.Combine(Folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
				if (File.Exists(file))
				{
					byte[] data = File.ReadAllBytes(file);
					context.Response.ContentLength64 = data.Length;
					context.Response.OutputStream.Write(data, 0, data.Length);
				}
				else
				{
					context.Response.StatusCode = 404;
				}

				context.Response.Close();
			}
		}

		public void Dispose() => m_listener.Close();
	}
}
