// Stand-in for the Unity engine: WWW and WWWForm, real HTTP through HttpClient. The request runs on
// a background task; a coroutine that yields the WWW resumes once isDone. HTTPS servers are checked
// against this machine's trusted certificates and those given to TrustCertificate.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly X509Certificate2Collection s_trusted = new X509Certificate2Collection();
		private static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = IsTrusted });
		private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		private volatile bool m_isDone;
		private byte[] m_bytes;
		private string m_error;
		private Dictionary<string, string> m_responseHeaders;

		/// <summary>Trusts a root certificate besides this machine's, as a device trusts one its user installed (a test's own server's).</summary>
		public static void TrustCertificate(X509Certificate2 certificate)
		{
			lock (s_trusted) s_trusted.Add(certificate);
		}

		// The machine's verdict, unless only the chain failed and it builds up to a certificate given to TrustCertificate.
		private static bool IsTrusted(HttpRequestMessage request, X509Certificate2 certificate, X509Chain chain, SslPolicyErrors errors)
		{
			if (errors != SslPolicyErrors.RemoteCertificateChainErrors) return errors == SslPolicyErrors.None;
			using (X509Chain own = new X509Chain())
			{
				own.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
				own.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
				lock (s_trusted) own.ChainPolicy.CustomTrustStore.AddRange(s_trusted);
				return own.Build(certificate);
			}
		}

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		// GET without post data, else POST of the data (form content type unless the headers say otherwise).
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			}
			catch (Exception e)
			{
				Finish(null, e.Message, null);
				return;
			}
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase) && request.Content != null)
					{
						request.Content.Headers.Remove(h.Key);
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			Task.Run(() => Send(request));
		}

		private async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await s_client.SendAsync(request, m_cancel.Token))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync();
					Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers))
						headers[h.Key] = string.Join(", ", h.Value);
					string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
					Finish(body, error, headers);
				}
			}
			catch (Exception e)
			{
				Finish(null, e is OperationCanceledException ? "Request aborted" : e.Message, null);
			}
		}

		private void Finish(byte[] bytes, string error, Dictionary<string, string> headers)
		{
			m_bytes = bytes ?? new byte[0];
			m_error = error;
			m_responseHeaders = headers ?? new Dictionary<string, string>();
			m_isDone = true;
		}

		public string url { get; private set; }
		public bool isDone { get { return m_isDone; } }
		public override bool keepWaiting { get { return !m_isDone; } }
		public string error { get { return m_isDone ? m_error : null; } }
		public byte[] bytes { get { return m_isDone ? m_bytes : new byte[0]; } }
		public Dictionary<string, string> responseHeaders { get { return m_isDone ? m_responseHeaders : new Dictionary<string, string>(); } }

		public string text
		{
			get { return m_isDone ? new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true).ReadToEnd() : ""; }
		}

		public Texture2D texture { get { return new Texture2D(bytes); } }

		// Escapes a URL part (query name or value) with percent-encoding.
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }

		public void Dispose() { m_cancel.Cancel(); }
	}

	public class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

		// application/x-www-form-urlencoded body.
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? "")))); }
		}

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}
}
