// Stand-in for Unity's web requests: real HTTP through .NET's HttpClient. A coroutine that yields a
// request resumes once the reply is in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly UnityWebRequest request;
		readonly AsyncOperation op;
		public WWW(string url) { request = UnityWebRequest.Get(url); op = request.SendWebRequest(); }
		public override bool keepWaiting => !op.wait();
		public string text => request.downloadHandler.text;
		public string error => request.error;
		public void Dispose() { }
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public byte[] data;
		public string text => data == null ? string.Empty : Encoding.UTF8.GetString(data);
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation { }

	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		readonly HttpRequestMessage message;
		public bool chunkedTransfer, useHttpContinue, isNetworkError, isHttpError;
		public string error;
		public readonly DownloadHandler downloadHandler = new DownloadHandler();

		UnityWebRequest(HttpMethod method, string url, WWWForm form)
		{
			message = new HttpRequestMessage(method, url);
			if (form != null) message.Content = new FormUrlEncodedContent(form.fields);
		}

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(HttpMethod.Get, uri, null);
		public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(HttpMethod.Post, uri, formData);

		public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = send() };

		async Task send()
		{
			try
			{
				var r = await http.SendAsync(message);
				downloadHandler.data = await r.Content.ReadAsByteArrayAsync();
				if (!r.IsSuccessStatusCode) { isHttpError = true; error = "HTTP/1.1 " + (int)r.StatusCode + " " + r.ReasonPhrase; }
			}
			catch (Exception e)
			{
				isNetworkError = true;
				error = e.Message;
			}
		}

		/// <summary>
		/// Dispose does nothing here, while Unity's frees the request's native resources and
		/// handlers.
		/// </summary>
		public void Dispose() { }
	}
}
