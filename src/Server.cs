/*
 * Exchanges JSON messages over TCP, each framed as a 4-byte big-endian length and then that many
 * UTF-8 bytes. Push frames and writes a message at once; DoUpdate, called repeatedly, resumes
 * partial headers and bodies across calls and queues each parsed message for GetData, oldest
 * first. Instance and Chat are two separate lazily created connections.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System;
using utils;

// TCP 接口
public class Server {
	private byte[] _pushBuffer = new byte[4];
	private readonly List<JSONNode> _data = new List<JSONNode>();

	private static Server _server;
	private static Server _chat;

	public static Server Instance {
		get { if (_server == null) _server = new Server(); return _server; }
	}
	public static Server Chat {
		get { if (_chat == null) _chat = new Server(); return _chat; }
	}

	private NetworkStream _socket;
	private TcpClient _client;

	// web sockets
	private WebSocket _web;

	public void ConnectToActiveServer(string url, int port) {
		// Does nothing while already connected; a failed attempt is only logged.
		if (_client != null && _client.Connected) return;
		try {
			_client = new TcpClient(url, port);
			_socket = _client.GetStream();
		}
		catch (Exception) {
			Helper.Log("Can't connect to: " + url);
		}
	}

	int _waitSize = 0;
	byte[] _getBuffer = new byte[4];
	string _tmpBuf = string.Empty;
	// Bytes of the socket's current header and body read so far.
	int _headSize = 0;
	int _gotSize = 0;

	public void Push(string msg) {
		if (_client == null || !_client.Connected) return;

		var buffer = Encoding.UTF8.GetBytes(msg);
		var head = buffer.Length;
		if (_pushBuffer.Length < 4 + buffer.Length) _pushBuffer = new byte[4 + buffer.Length];

		// High byte first: a 300-byte message gets the prefix 0, 0, 1, 44.
		_pushBuffer[0] = (byte)(head >> 24);
		_pushBuffer[1] = (byte)(head >> 16);
		_pushBuffer[2] = (byte)(head >> 8);
		_pushBuffer[3] = (byte)head;
		Buffer.BlockCopy(buffer, 0, _pushBuffer, 4, buffer.Length);

		try {
			if (_socket.CanWrite) {
				_socket.Write(_pushBuffer, 0, 4 + buffer.Length);
				Helper.Log("<<<<< " + msg);
			}
		}
		catch (Exception se) {
			Helper.Log("disconnect: " + se.Message);
		}
	}

	public void PushBin() {

	}

	public void DoUpdate() {
		if (_web != null) {
			var data = _web.Recv();
			if (data != null && data.Length > 0) {
				// A chunk arriving with no partial text starts a message, and its first four bytes
				// are the length.
				if (string.IsNullOrEmpty(_tmpBuf)) {
					_waitSize = 0;
					for (var i = 0; i < 4; ++i) _waitSize = _waitSize * 256 + data[i];
					_tmpBuf = Encoding.UTF8.GetString(data, 4, data.Length - 4);
				}
				else {
					_tmpBuf += Encoding.UTF8.GetString(data);
				}

				if (_tmpBuf.Length == _waitSize) {
					var msg = JSON.Parse(_tmpBuf);
					_data.Add(msg);
					Helper.Log(">>>>> " + _tmpBuf);
					_tmpBuf = string.Empty;
				}
			}

			return;
		}

		if (_socket != null && _socket.DataAvailable && _socket.CanRead) {
			// Header bytes fill the front of _getBuffer; until all four are in, the call returns
			// and continues here next time.
			if (_headSize < 4) {
				_headSize += _socket.Read(_getBuffer, _headSize, 4 - _headSize);
				if (_headSize < 4) return;
				_waitSize = 0;
				for (var i = 0; i < 4; ++i) _waitSize = _waitSize * 256 + _getBuffer[i];
				// A first byte of 128 or more overflows the int to a negative length, which drops
				// the connection.
				if (_waitSize < 0) {
					Helper.Log("bad message length: " + _waitSize);
					_headSize = 0;
					Disconnect();
					return;
				}
			}
			var remaining = _waitSize - _gotSize;
			// Reads no more than the rest of the body, and at least one byte while any remains,
			// even if Available reports zero.
			var chunk = Math.Min(remaining, Math.Max(_client.Available, 1));
			if (_getBuffer.Length < _gotSize + chunk) Array.Resize(ref _getBuffer, _gotSize + chunk);
			var len = _socket.Read(_getBuffer, _gotSize, chunk);
			// The message completes only when a read delivers exactly the remainder, e.g. length
			// 10 read as 6 then 4.
			if (len == remaining) {
				var tmpstr = Encoding.UTF8.GetString(_getBuffer, 0, _waitSize);
				// Counters are cleared before parsing, so an unparsable body is dropped without
				// stalling the stream.
				_headSize = 0;
				_gotSize = 0;
				try {
					var msg = JSON.Parse(tmpstr);
					if (msg == null) {
						Helper.LogWarning("bad message: " + tmpstr);
						return;
					}
					_data.Add(msg);
					Helper.Log(">>>>> " + tmpstr);
				}
				catch { }
			}
			else {
				_gotSize += len;
			}
		}
	}

	public bool HaveData {
		get { return (_data.Count > 0); }
	}

	public JSONNode GetData() {
		JSONNode data = null;
		if (_data.Count > 0) {
			data = _data[0];
			_data.RemoveAt(0);
		}
		return data;
	}

	public void Disconnect() {
		if (_client != null && _client.Connected) {
			_client.Close();
			_socket = null;
			// Clearing both fields lets ConnectToActiveServer open a fresh connection.
			_client = null;
		}
	}
}
