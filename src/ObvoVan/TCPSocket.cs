namespace ObvoVan
{
	using UnityEngine;
	using ObvoVan;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Net.Sockets;
	using System.Text;
	using Ionic.Zlib;
	using Newtonsoft.Json;

/**
 * Communicate with a catapult through a TCP socket
 */
public class TCPSocket : SocketBase
{
	protected Coroutine m_connectRoutine;
	protected TcpClient m_socket;
	protected NetworkStream m_stream;
	protected string m_host;
	protected int[] m_ports;
	protected bool m_useCompression;
	protected int m_currPortIndex;
	/// <summary>
	/// Each read takes up to 1024 bytes; longer messages build up in m_receiveBuffer across reads.
	/// </summary>
	protected byte[] m_receive;
	protected CByteBuffer m_sendBuffer;
	protected CByteBuffer m_receiveBuffer;
	/// <summary>
	/// Filled on the socket callback thread and drained in Update, so every access is locked.
	/// </summary>
	protected Queue<CEventDTO> m_receivedEvents;
	/// <summary>
	/// Body bytes still to read for the current message; zero means the 4-byte length prefix comes
	/// next.
	/// </summary>
	protected int m_msgLen;
	/// <summary>
	/// Set by socket threads; the disconnect itself runs in Update on the main thread.
	/// </summary>
	protected bool m_disconnectedFromServer;

	public TCPSocket() : base()
	{
		m_receive = new byte[1024];
		// Starting capacities only; both buffers grow as needed.
		m_sendBuffer = new CByteBuffer(512);
		m_receiveBuffer = new CByteBuffer(1024);
		m_receivedEvents = new Queue<CEventDTO>();
	}




	/**
	 * Destroy
	 */
	public override void Destroy()
	{
		// Base clears the events first, so errors from closing the socket are only logged.
		base.Destroy();

		// disconnect
		_killSocket();
		if (m_sendBuffer != null) { m_sendBuffer.Destroy(); }
		if (m_receiveBuffer != null) { m_receiveBuffer.Destroy(); }

		// stop coroutines if needed
		if (m_connectRoutine != null && 
			Gem.HasInstance && 
			Gem.Catapult != null)
		{
			Gem.Catapult.StopCoroutine(m_connectRoutine);
		}
		m_connectRoutine = null;

		// clear refs
		m_socket = null;
		m_stream = null;
		m_ports = null;
		m_receive = null;
		m_sendBuffer = null;
		m_receiveBuffer = null;
		m_receivedEvents = null;
	}



	/**
	 * Update
	 */
	public override void Update()
	{
		// if we have stored messages, send them out
		int numMsgs = (m_receivedEvents != null) ? m_receivedEvents.Count : 0;
		// The count is read again each pass, so events queued during dispatch are handled too, and
		// a handler that destroys this object ends the loop.
		while (numMsgs > 0)
		{
			// get next
			CEventDTO dto = null;
			lock (m_receivedEvents)
			{
				dto = m_receivedEvents.Dequeue();
			}
			if (Gem.Catapult.ShouldLogEvents)
			{
				bool skipLog = ((dto.Event == "Heartbeat" || dto.Event == "NeedHeartbeat") && !Gem.Catapult.ShouldLogHeartBeatEvents);
				if (!skipLog)
				{
					Debug.Log("[TCPSocket] Received event '" + dto.Event + "': " + dto);
				}
			}

			// dispatch event
			_dispatchEvent(dto);

			// move to next message
			numMsgs = (m_receivedEvents != null) ? m_receivedEvents.Count : 0;
		}

		// handle disconnections
		if (m_disconnectedFromServer)
		{
			// Disconnect clears the flag, so this error is dispatched once per disconnect.
			Disconnect();
			CError error = new CError();
			error.Type = 8;
			error.Message = "We were disconnected from the server";
			_dispatchError(error);
			return;
		}
	}


	/**
	 * Called when our application is paused / unpaused
	 */
	public override void OnApplicationPause(bool pauseStatus)
	{
		// Sends a heartbeat on resume, only while the link is still up.
		if (!pauseStatus && IsConnected && !m_disconnectedFromServer)
		{
			Publish("Heartbeat");
		}
	}


	/**
	 * Connect
	 */
	public override void Connect(string host, int[] ports)
	{
		// check state
		if (IsConnected)
		{
			Debug.LogError("[TCPSocket] Connect() was called, but we're already connected");
			return;
		}

		// setup host & ports
		if (host != null)
		{
			if (host.IndexOf("http://") != -1)
			{
				host = host.Substring(7);
			}
			else if (host.IndexOf("https://") != -1)
			{
				host = host.Substring(8);
			}

			m_host = host;
		}
		else
		{
			m_host = "localhost";
		}
		// No ports given falls back to the single port 8082.
		m_ports = (ports != null && ports.Length > 0) ? ports : new int[] { 8082 };
		m_currPortIndex = 0;
		// Fixed for the connection and applied to both sending and receiving.
		m_useCompression = Gem.Catapult.ShouldUseCompression;

		// start trying to connect
		m_connectRoutine = Gem.Catapult.StartCoroutine(_tryConnection());
	}


	/**
	 * Disconnect
	 */
	public override bool Disconnect()
	{
		// handle state
		IsConnected = false;
		// Zeroing the pending length makes the next connection start by reading a length prefix.
		m_msgLen = 0;
		m_host = null;
		m_ports = null;
		m_disconnectedFromServer = false;
		m_receiveBuffer.Reset();
		m_sendBuffer.Reset();
		m_receivedEvents.Clear();

		// stop coroutines if needed
		if (m_connectRoutine != null &&
			Gem.HasInstance &&
			Gem.Catapult != null)
		{
			Gem.Catapult.StopCoroutine(m_connectRoutine);
			m_connectRoutine = null;
		}

		// good to go
		_killSocket();
		return true;
	}


	/**
	 * Publish an event to the server
	 */
	public override bool Publish(string serverEvent, object data = null)
	{
		// let base deal with events
		if (!base.Publish(serverEvent, data))
		{
			return false;
		}

		// do checks that status is a-okay to send event
		if (m_socket == null)
		{
			Debug.LogError("[TCPSocket] Can't publish event " + serverEvent + ", as our socket is null");
			return false;
		}

		// give warning - at the moment, we must always add the length bytes to a message on the catapult server, which might not always be what we want
		if (!Gem.Catapult.ShouldPrefixMsgLen && serverEvent != "Heartbeat" && serverEvent != "NeedHeartbeat")
		{
			// _send always writes the length prefix whatever this setting is.
			Debug.LogWarning("[TCPSocket] ShouldPrefixMsgLen is currently set to false; when sending messages using TCPSocket, all messages are prefixed in order to (currently) get the socket to work");
		}

		// send event
		return _send(serverEvent, m_msgToSend);
	}




	/**
	 * Try and connect to the server - will cycle through all available ports
	 */
	private IEnumerator _tryConnection()
	{
		// initial check
		if (m_ports == null || m_ports.Length == 0)
		{
			_endConnectAttempts("No ports were passed");
			yield break;
		}

		// make sure we have a fresh socket to start off with
		_createSocket();

		// check our status
		if (m_currPortIndex >= m_ports.Length)
		{
			// Reached once every port has failed once.
			_endConnectAttempts("The server isn't responding");
			yield break;
		}

		// try to connect
		Debug.Log("[TCPSocket] Trying to connect to host " + m_host + ":" + m_ports[m_currPortIndex]);
		bool isConnecting = true;
		try
		{
			// Passing the socket as state lets _onConnect ignore callbacks from a socket already
			// replaced.
			m_socket.BeginConnect(m_host, m_ports[m_currPortIndex], new AsyncCallback(_onConnect), m_socket);
		}
		catch (Exception e)
		{
			_logAndDispatchException("[TCPSocket] Error when trying to connect to host " + m_host + ":" + m_ports[m_currPortIndex] + ": " + e.Message);
			isConnecting = false;
		}

		// wait for connect to finish
		if (isConnecting)
		{
			// A connect that takes more than 3 seconds counts as failed for this port.
			yield return new WaitForSeconds(3f);
		}


		// handle response
		if (!IsConnected)
		{
			// The socket is dropped and the next port is tried in a new coroutine.
			_killSocket();
			m_currPortIndex++;
			m_connectRoutine = Gem.Catapult.StartCoroutine(_tryConnection());
		}
		else
		{
			m_connectRoutine = null;
		}

		// all done
		yield break;
	}


	/**
	 * Server refused our connection
	 */
	private void _endConnectAttempts(string msg)
	{
		// The error is only built when someone listens.
		if (_hasErrorListeners())
		{
			CError error = new CError();
			error.Type = 12;
			error.Message = msg;
			_dispatchError(error);
		}
		m_connectRoutine = null;
	}


	/**
	 * Socket has successfully connected, or not
	 */
	private void _onConnect(IAsyncResult ar)
	{
		// Runs on a socket callback thread, not the Unity main thread.
		TcpClient socket = (TcpClient)ar.AsyncState;
		try
		{
			// try to finish / end the connect, which should trigger an exception if it fails
			if (socket != null && socket.Client != null)
			{
				socket.EndConnect(ar);
			}
		}
		catch (Exception e)
		{
			// Failures of an earlier, already killed socket stay silent.
			if (socket != null && socket == m_socket && m_ports != null)
			{
				_logAndDispatchException("[TCPSocket] Error when trying to finish the connect on host " + m_host + ":" + m_ports[m_currPortIndex] + " - " + e);
			}
		}

		// did the 'socket.EndConnect(ar)' call actually connect? Sometimes it doesn't work on iOS, so we add the extra check
		if (socket != null && socket == m_socket && socket.Connected)
		{
			// get our stream
			socket.NoDelay = true;
			m_stream = socket.GetStream();

			// we've connected
			IsConnected = true;

			// start 'message-receiving loop'
			_receive();
		}
	}




	/**
	 * Send a message to the server
	 */
	private bool _send(string serverEvent, string msg)
	{
		// check our socket
		if (!IsConnected || m_stream == null)
		{
			return false;
		}
		if (!m_stream.CanWrite)
		{
			_logAndDispatchException("[TCPSocket] Can't send event " + serverEvent + " as we can't write on our stream");
			return false;
		}

		// get bytes in string
		byte[] bytes = Encoding.UTF8.GetBytes(msg);

		// do we need to compress?
		if (m_useCompression)
		{
			// Compressed before the length is taken, so the prefix counts compressed bytes.
			bytes = ZlibStream.CompressBuffer(bytes);
		}

		bool isSuccess = false;
		try
		{
			// append message length to data
			byte[] lengthBytes = _getLengthBytes(bytes, false);

			// get all bytes together
			m_sendBuffer.Reset();
			// Prefix and body go out in one write, e.g. a 300-byte body writes 304 bytes.
			m_sendBuffer.Append(lengthBytes, 0, lengthBytes.Length);
			m_sendBuffer.Append(bytes, 0, bytes.Length);

			// write data
			m_stream.Write(m_sendBuffer.Buffer, 0, m_sendBuffer.Length);
			m_stream.Flush();

			// all good
			isSuccess = true;
		}
		catch (Exception e)
		{
			_logAndDispatchException("[TCPSocket] There was an error when writing the " + serverEvent + " event to the socket: " + e);
			// The disconnect runs later in Update on the main thread.
			m_disconnectedFromServer = true;
			isSuccess = false;
		}

		return isSuccess;
	}




	/**
	 * Asynchronously 'receive' messages from the server
	 */
	private void _receive()
	{
		// check our stream, and all streams that we're listening to
		if (!IsConnected || m_stream == null)
		{
			return;
		}

		try
		{
			// start reading asynchronously
			m_stream.BeginRead(m_receive, 0, m_receive.Length, _onReceive, null);
		}
		catch (Exception e)
		{
			_logAndDispatchException("[TCPSocket] There was an error when starting to read from the socket: " + e);
			m_disconnectedFromServer = true;
		}
	}


	/**
	 * Have received a message from the server
	 */
	private void _onReceive(IAsyncResult ar)
	{
		// check our stream
		if (!IsConnected || m_stream == null)
		{
			return;
		}

		// try and handle message
		try
		{
			// handle
			int numBytes = m_stream.EndRead(ar);

			// check for disconnect
			if (numBytes == 0)
			{
				// A read of zero bytes means the peer closed the connection.
				_logAndDispatchException("[TCPSocket] Disconnecting from the server as we've read 0 bytes from the socket (normally means socket closed)");
				m_disconnectedFromServer = true;
				return;
			}

			// deal with all new data
			byte[] buffer = m_receive;
			// Frames are a 4-byte big-endian length then the body; m_msgLen and m_receiveBuffer
			// carry a part-frame across reads.
			int len, offset = 0, tmp, lenToRead = 4;
			while (true)
			{
				// have we already received part of the len info? if not, read first 4 bytes into buffer
				if (m_msgLen == 0)
				{
					// Only the missing header bytes are taken, e.g. 3 kept from the last read
					// gives 1.
					tmp = lenToRead - m_receiveBuffer.Length;
					len = (offset + tmp > numBytes) ? numBytes - offset : tmp;
					m_receiveBuffer.Append(buffer, offset, len);
					// The part header stays in m_receiveBuffer until the next read completes it.
					if (m_receiveBuffer.Length < lenToRead)
					{
						// can't read message len yet
						break;
					}
					offset += len;

					// The header is decoded, then the buffer is emptied so the body starts at 0.
					m_msgLen = m_receiveBuffer.ReadInt();
					m_receiveBuffer.Reset();

					if (m_msgLen <= 0)
					{
						// The rest of this read is dropped.
						_logAndDispatchException("[TCPSocket] Received " + m_msgLen + " as the length of a message - ignoring received bytes");
						break;
					}
				}

				// read main message
				tmp = numBytes - offset;
				// Never takes more than this body needs; later bytes belong to the next frame.
				len = (tmp > m_msgLen) ? m_msgLen : tmp;
				if (len <= 0)
				{
					// haven't got all data yet
					break;
				}
				m_receiveBuffer.Append(buffer, offset, len);
				offset += len;
				m_msgLen -= len;
				if (m_msgLen > 0)
				{
					// haven't got all data yet
					break;
				}

				// handle message
				byte[] uncompressedBuffer = (m_useCompression) ? ZlibStream.UncompressBuffer(m_receiveBuffer.Buffer) : m_receiveBuffer.Buffer;
				// The backing array can be larger than the data, so the uncompressed form uses its
				// own length and the raw form uses Length.
				int uncompressedLen = (m_useCompression) ? uncompressedBuffer.Length : m_receiveBuffer.Length;
				string msg = Encoding.UTF8.GetString(uncompressedBuffer, 0, uncompressedLen);
				// Java collection markers are stripped before JSON.Net reads the text.
				msg = _cleanJavaCollections(msg);
				m_receiveBuffer.Reset();

				// convert to event
				CEventDTO dto = null;
				try
				{
					// A message that fails to parse is logged and skipped; the loop goes on.
					dto = JsonConvert.DeserializeObject<CEventDTO>(msg, new JsonConverter[] { m_receiveConverter });
				}
				catch (Exception e)
				{
					_logAndDispatchException("[TCPSocket] Couldn't deserialise an event (" + msg + "): " + e);
				}

				// store event
				if (dto != null)
				{
					lock (m_receivedEvents)
					{
						m_receivedEvents.Enqueue(dto);
					}
				}

				// have we read all that's needed?
				if (offset >= numBytes)
				{
					// stop reading
					break;
				}
			}
		}
		catch (Exception re)
		{
			// Any failure here marks a disconnect, and no further read is started.
			_logAndDispatchException("[TCPSocket] There was an error when finishing the async read from the socket: " + re);
			m_disconnectedFromServer = true;
			return;
		}

		// start waiting for next byte
		_receive();
	}




	/**
	 * Populate our m_socket object
	 */
	private void _createSocket()
	{
		Debug.Log("[TCPSocket] Creating new socket");
		m_socket = new TcpClient();
		// A synchronous write blocked over 200 ms throws, which _send treats as a disconnect.
		m_socket.SendTimeout = 200;
	}


	/**
	 * Kill our socket safely
	 */
	private void _killSocket()
	{
		if (m_socket == null)
		{
			return;
		}

		// get unique socket id
		string socketID = null;
		// The remote address is read only for the log line.
		if (m_socket.Connected && m_socket.Client != null)
		{
			try
			{
				socketID = m_socket.Client.RemoteEndPoint.ToString();
			}
			catch
			{
				socketID = "[closed]";
			}
		}
		Debug.Log("[TCPSocket] Destroying the socket " + socketID);

		// try to gently shut down socket, which will normally cause flushing / closing message to be sent, 
		// which allows server to go 'ah, it's closing' rather than 'something went wrong, let's try resuming'
		try
		{
			if (m_stream != null)
			{
				// The stream is closed before the client it came from.
				m_stream.Close();
			}
			m_socket.Close();
		}
		catch (Exception e)
		{
			_logAndDispatchException("[TCPSocket] There was an error when trying to close the socket: " + e);
		}

		// clear refs
		m_socket = null;
		m_stream = null;
	}
}

}
