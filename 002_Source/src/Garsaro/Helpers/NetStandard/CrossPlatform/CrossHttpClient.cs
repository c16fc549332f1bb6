/*
 * Wraps one HttpClient as the registered ICrossHttpClient implementation. Each GET or POST throws
 * on a non-success status, reads the whole body into a byte array, optionally inflates it as raw
 * deflate data, and returns it in a CrossHttpResponse with the content and message headers.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.IO.Compression;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using Garsaro.Interfaces;
using Garsaro.Attributes;
using System.Net.Http.Headers;
using System.Collections.Generic;

namespace Garsaro.Helpers.NetStandard.CrossPlatform
{
	[NanoPlatformImplementation(typeof(ICrossHttpClient))]
	public class CrossHttpClient : ICrossHttpClient, IDisposable
	{
		/// <summary>
		/// Forwards to HttpClient, which rejects a new Timeout once it has sent its first request.
		/// </summary>
		public TimeSpan Timeout { get { return _client.Timeout; } set { _client.Timeout = value; } }

		public CrossHttpClient()
		{
			_client = new HttpClient ();
			// Asks the server to close the connection after each response, so connections are not
			// reused between requests.
			_client.DefaultRequestHeaders.Add ("Connection", "close");
		}

		public void CancelPendingRequests()
		{
			_client.CancelPendingRequests ();
		}

		/// <summary>
		/// The other members use _client without a null check, so they must not be called after
		/// Dispose.
		/// </summary>
		public void Dispose()
		{
			if (_client != null) {
				_client.Dispose ();
				_client = null;
			}
		}


		/// <summary>
		/// Yields the content headers, such as Content-Type, first and then the message headers, as
		/// one sequence.
		/// </summary>
		IEnumerable<KeyValuePair<string, IEnumerable<string>>> AllHeaders(HttpResponseMessage msg)
		{
			foreach (var pair in msg.Content.Headers) {
				yield return pair;
			}
            
			foreach (var pair in msg.Headers) {
				yield return pair;
			}
		}

		public async Task<CrossHttpResponse> GetAsync(string url, bool compressed = false)
		{
			using var response = await _client.GetAsync (url);
			// A status outside 2xx throws HttpRequestException before any body is read.
			response.EnsureSuccessStatusCode ();

			if (compressed) {
				// DeflateStream expects raw deflate data with no zlib or gzip header, so the
				// compressed flag must match what the server sends.
				using var s = new DeflateStream (await response.Content.ReadAsStreamAsync (), CompressionMode.Decompress);
				var mem = new MemoryStream ();
				await s.CopyToAsync (mem);

				return new CrossHttpResponse(mem.ToArray(), AllHeaders(response));
			}

			return new CrossHttpResponse(await response.Content.ReadAsByteArrayAsync(), AllHeaders(response));
		}

		public async Task<CrossHttpResponse> GetAsync(string url, CancellationToken token, bool compressed = false)
		{
			using var response = await _client.GetAsync (url, token);
			response.EnsureSuccessStatusCode ();

			if (compressed) {
				using var s = new DeflateStream (await response.Content.ReadAsStreamAsync (), CompressionMode.Decompress);
				var mem = new MemoryStream ();
				await s.CopyToAsync (mem);

				return new CrossHttpResponse(mem.ToArray(), AllHeaders(response));
			}

			return new CrossHttpResponse(await response.Content.ReadAsByteArrayAsync(), AllHeaders(response));
		}


		public async Task<CrossHttpResponse> PostAsync(string url, byte[] payload, bool compressed = false, string contentType = null)
		{
			// Passes CancellationToken.None, so this overload stops early only through Timeout or
			// CancelPendingRequests.
			return await PostAsync (url, payload, CancellationToken.None, compressed, contentType);
		}

		public async Task<CrossHttpResponse> PostAsync(string url, byte[] payload, CancellationToken cancel, bool compressed = false, string contentType = null)
		{
			// The content type falls back to application/octet-stream when the caller passes none.
			var c = new ByteArrayContent (payload);
			if (contentType != null) {
				c.Headers.ContentType = new MediaTypeHeaderValue (contentType);
			} else {
				c.Headers.ContentType = new MediaTypeHeaderValue ("application/octet-stream");
			}

			using var response = await _client.PostAsync (url, c, cancel);
			response.EnsureSuccessStatusCode ();


			if (compressed) {
				using var s = new DeflateStream (await response.Content.ReadAsStreamAsync (), CompressionMode.Decompress);
				var mem = new MemoryStream ();
				await s.CopyToAsync (mem);

				return new CrossHttpResponse(mem.ToArray(), AllHeaders(response));
			}

			return new CrossHttpResponse(await response.Content.ReadAsByteArrayAsync(), AllHeaders(response));
		}


		HttpClient _client;
	}
}
