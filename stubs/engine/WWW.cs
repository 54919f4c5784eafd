// Stand-in for the engine's WWW and WWWForm: real HTTP through one HttpClient, which honours the http_proxy setting.
// The request is made when the WWW is created, so a coroutine that yields it finds it complete.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();

		public byte[] bytes { get; private set; } = new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		public string error { get; private set; }

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		// GET without post data, else POST; raw post data without a Content-Type goes url-encoded, as the engine does.
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				}
				foreach (KeyValuePair<string, string> header in headers ?? new Dictionary<string, string>())
				{
					if (header.Key == "Content-Type" && request.Content != null)
						request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
					else
						request.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
				// Blocks until the whole reply is read, where Unity's WWW downloads in the
				// background while frames go on.
				HttpResponseMessage response = client.Send(request);
				bytes = response.Content.ReadAsByteArrayAsync().Result;
				if (!response.IsSuccessStatusCode)
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			tex.load(bytes);
		}
	}

	// Url-encoded fields, or multipart/form-data once binary data is added.
	public class WWWForm
	{
		readonly List<(string name, byte[] value, string file_name, string mime_type)> fields = new List<(string, byte[], string, string)>();
		readonly string boundary = "form-" + Guid.NewGuid().ToString("N");
		bool multipart;

		public void AddField(string fieldName, string value)
		{
			fields.Add((fieldName, Encoding.UTF8.GetBytes(value), null, null));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			fields.Add((fieldName, contents, fileName, mimeType));
			multipart = true;
		}

		public Dictionary<string, string> headers => new Dictionary<string, string>
		{
			["Content-Type"] = multipart ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded"
		};

		public byte[] data
		{
			get
			{
				if (!multipart)
					return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.value)))));

				MemoryStream body = new MemoryStream();
				foreach (var f in fields)
				{
					string part = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"";
					if (f.file_name != null)
						part += "; filename=\"" + f.file_name + "\"\r\nContent-Type: " + f.mime_type;
					body.Write(Encoding.UTF8.GetBytes(part + "\r\n\r\n"));
					body.Write(f.value);
					body.Write(Encoding.UTF8.GetBytes("\r\n"));
				}
				body.Write(Encoding.UTF8.GetBytes("--" + boundary + "--\r\n"));
				return body.ToArray();
			}
		}
	}
}
