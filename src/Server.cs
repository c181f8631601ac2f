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

	public void Push(string msg) {
		if (_client == null || !_client.Connected) return;

		var buffer = Encoding.UTF8.GetBytes(msg);
		var head = buffer.Length;
		if (_pushBuffer.Length < 4 + buffer.Length) _pushBuffer = new byte[4 + buffer.Length];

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
			if (string.IsNullOrEmpty(_tmpBuf)) {
				_socket.Read(_getBuffer, 0, 4);
				_waitSize = 0;
				for (var i = 0; i < 4; ++i) _waitSize = _waitSize * 256 + _getBuffer[i];
				if (_waitSize < 0) {
					Helper.Log("bad message length: " + _waitSize);
					_tmpBuf = string.Empty;
					Disconnect();
					return;
				}
			}
			var remaining = _waitSize - _tmpBuf.Length;
			var chunk = Math.Min(remaining, Math.Max(_client.Available, 1));
			if (_getBuffer.Length < chunk) _getBuffer = new byte[chunk];
			var len = _socket.Read(_getBuffer, 0, chunk);
			if (len == remaining) {
				var tmpstr = _tmpBuf + Encoding.UTF8.GetString(_getBuffer, 0, len);
				_tmpBuf = string.Empty;
				try {
					var msg = JSON.Parse(tmpstr);
					_data.Add(msg);
					Helper.Log(">>>>> " + tmpstr);
				}
				catch { }
			}
			else {
				_tmpBuf += Encoding.UTF8.GetString(_getBuffer, 0, len);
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
			_client = null;
		}
	}
}
