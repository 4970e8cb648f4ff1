// Stands in for Unity's UnityEngine.WWW: real HTTP, done within the constructor so it is done before the next frame.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		/// <summary>
		/// A fixed ten-second timeout, which Unity's WWW does not impose; when it runs out, error
		/// reads "Request timeout".
		/// </summary>
		private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		private byte[] _bytes = new byte[0];
		private string _error;

		#region Constructors

		public WWW(string url)
		{
			Send(new HttpRequestMessage(HttpMethod.Get, url));
		}

		public WWW(string url, WWWForm form)
		{
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
			request.Content = new FormUrlEncodedContent(form.fields);
			Send(request);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Always true because the constructor waits for the response, unlike Unity's WWW, which
		/// reports false until the download ends.
		/// </summary>
		public bool isDone { get { return true; } }
		public string error { get { return _error; } }
		public byte[] bytes { get { return _bytes; } }
		public string text { get { return new System.Text.UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF'); } }

		#endregion

		#region Request

		private void Send(HttpRequestMessage request)
		{
			try
			{
				using (request)
				using (HttpResponseMessage response = _client.Send(request))
				using (System.IO.MemoryStream body = new System.IO.MemoryStream())
				{
					response.Content.ReadAsStream().CopyTo(body);
					_bytes = body.ToArray();
					if (!response.IsSuccessStatusCode)
					{
						_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception exception)
			{
				_error = exception is TaskCanceledException ? "Request timeout" : exception.Message;
			}
		}

		#endregion
	}
}
