/*
 * Wraps a platform ICrossHttpClient with a timeout fixed at construction and forwards every call
 * to it. GetAsync and PostAsync return only the body bytes, while GetResponseAsync and
 * PostResponseAsync return the full CrossHttpResponse with headers. Exceptions from the platform
 * client, such as a failed status, reach the caller unchanged.
 */
using System;
using System.Threading.Tasks;
using System.IO.Compression;
using System.Threading;
using Garsaro.Interfaces;

namespace Garsaro.Helpers.Webhelpers
{
	public class CrossHttpClient : IDisposable
	{
		/// <summary>
		/// Read-only here; the timeout can only be set through the constructor.
		/// </summary>
		public TimeSpan Timeout
		{
			get{ return _client.Timeout; }
		}

		public CrossHttpClient(TimeSpan timeout)
		{
			// ResolveNewInstance gives each wrapper its own client, so setting its timeout or
			// disposing it does not affect other instances.
			_client = ServiceHelperBase.Get<ICrossHttpClient> (PlatformResolveType.ResolveNewInstance);
			_client.Timeout = timeout;
		}

		/// <summary>
		/// The other members use _client without a check, so none may be called after Dispose.
		/// </summary>
		public void Dispose()
		{
			if (_client != null) {
				_client.Dispose ();
				_client = null;
			}
		}

		public void CancelPendingRequests()
		{
			_client.CancelPendingRequests ();
		}

		public async Task<byte[]> GetAsync(string url, CancellationToken token, bool compressed = false)
		{
			return (await _client.GetAsync (url, token, compressed)).Data;
		}


		public async Task<byte[]> GetAsync(string url, bool compressed = false)
		{
			return (await _client.GetAsync (url, compressed)).Data;
		}

		public async Task<CrossHttpResponse> GetResponseAsync(string url, bool compressed = false)
		{
			return await _client.GetAsync (url, compressed);
		}

		public async Task<CrossHttpResponse> GetResponseAsync(string url, CancellationToken token, bool compressed = false)
		{
			return await _client.GetAsync (url, token, compressed);
		}


		public async Task<byte[]> PostAsync(string url, byte[] payload, bool compressed = false, string contentType = null)
		{
			return (await _client.PostAsync (url, payload, compressed, contentType)).Data;
		}

		public async Task<byte[]> PostAsync(string url, byte[] payload, CancellationToken token, bool compressed = false, string contentType = null)
		{
			return (await _client.PostAsync (url, payload, token, compressed, contentType)).Data;
		}
		public async Task<CrossHttpResponse> PostResponseAsync(string url, byte[] payload, bool compressed = false, string contentType = null)
		{
			return await _client.PostAsync (url, payload, compressed, contentType);
		}

		public async Task<CrossHttpResponse> PostResponseAsync(string url, byte[] payload, CancellationToken token, bool compressed = false, string contentType = null)
		{
			return await _client.PostAsync (url, payload, token, compressed, contentType);
		}


		ICrossHttpClient _client;
	}
}
