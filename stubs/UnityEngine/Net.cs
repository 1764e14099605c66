// Part of the Unity engine stand-in (stubs/UnityEngine): WWW and WWWForm doing real HTTP through
// HttpClient (GET, and POST of a form with fields and files). A coroutine that yields a WWW
// resumes when the request is done.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<(string name, string value)> fields = new List<(string, string)>();
		internal readonly List<(string name, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();
		public Dictionary<string, string> headers { get; } = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) => fields.Add((fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
		public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream");
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType = "application/octet-stream") =>
			files.Add((fieldName, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream"));

		internal HttpContent Content()
		{
			if (files.Count == 0)
				return new FormUrlEncodedContent(fields.ConvertAll(f => new KeyValuePair<string, string>(f.name, f.value)));
			var multi = new MultipartFormDataContent();
			foreach (var f in fields) multi.Add(new StringContent(f.value), f.name);
			foreach (var f in files)
			{
				var part = new ByteArrayContent(f.data);
				part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.mimeType);
				multi.Add(part, f.name, f.fileName);
			}
			return multi;
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool done;
		byte[] body = new byte[0];
		Texture2D tex;

		public string url { get; }
		public string error { get; private set; }
		public bool isDone => done;
		public byte[] bytes => body;
		public string text => Encoding.UTF8.GetString(body);
		public override bool keepWaiting => !done;

		public WWW(string url) : this(url, (HttpContent)null) { }
		public WWW(string url, WWWForm form) : this(url, form.Content()) { }
		public WWW(string url, byte[] postData) : this(url, new ByteArrayContent(postData ?? new byte[0])) { }
		/// <summary>
		/// The headers argument is ignored in this stub, while Unity sends these headers with the
		/// request.
		/// </summary>
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, new ByteArrayContent(postData ?? new byte[0])) { }

		WWW(string url, HttpContent post)
		{
			this.url = url;
			Task.Run(async () =>
			{
				try
				{
					using HttpResponseMessage r = post == null ? await client.GetAsync(url) : await client.PostAsync(url, post);
					body = await r.Content.ReadAsByteArrayAsync();
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { error = e.Message; }
				finally { done = true; }
			});
		}

		/// <summary>The picture the body holds, or null when it holds none.</summary>
		public Texture2D texture
		{
			get
			{
				if (tex == null && done)
				{
					var t = new Texture2D(2, 2);
					if (t.LoadImage(body)) tex = t;
				}
				return tex;
			}
		}
		/// <summary>
		/// Does nothing in this stub, while Unity's Dispose also stops a download that is still
		/// running.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
		public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);
	}
}
