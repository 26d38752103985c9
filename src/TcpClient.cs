using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using LitJson;

/// <summary>
/// TCP 비동기 통신을 한다
/// </summary>
public class TcpClient
{
	/// <summary>
	/// Every packet starts with a 4-byte length in machine byte order, and that length counts the
	/// header itself, so 10 bytes of JSON go out as 14.
	/// </summary>
	private const int HeaderSize = 4; /// 헤더 크기 (정수 = JSON 문자열 길이)
	private const int BufferSize = 2048;

    /// <summary>
    /// 상태 정보
    /// </summary>
    public enum StateType
    {
        /// <summary>
        /// Shutdown is both the starting value and the state after a failed connect or a
        /// disconnect.
        /// </summary>
        Shutdown,
        Connecting,
        Connected,
        Disconnecting,
        Authorized,
    }
    public StateType State { get; private set; }

    /// <summary>
    /// TCP 스레드에서 메인 스레드로 전달되는 메시지 큐
    /// </summary>
	public struct TcpEvent
	{
		public enum Type { Unknown, Connect, Disconnect, Recv, }
		public Type type;

		public bool result_bool;    /// 서버 연결 성공 여부
		public string result_string; /// JSON
	}

    private Socket _sock;   /// 클라이언트 소켓
    private object _syncObj = new object(); /// 메시지 큐 임시 동기화용
	private Queue<TcpEvent> _eventQueue = new Queue<TcpEvent>(); /// 메시지 큐

    public delegate void ConnectEventType(bool isConnected);
    public ConnectEventType ConnectEvent;
	
	public delegate void ReceiveEventType(JsonData data);
	public ReceiveEventType ReceiveEvent;

    public delegate void DisconnectEventType();
    public DisconnectEventType DisconnectEvent;

	/// <summary>서버 연결</summary>
	public bool Connect(string ip, int port)
	{
		try
		{
            if (State == StateType.Connecting)
            {
                return false;
            }

			IPAddress ipAddress = IPAddress.Parse(ip);
			IPEndPoint remoteEP = new IPEndPoint(ipAddress, port);

			_sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			// State is set after BeginConnect, so if that call throws, State keeps its previous
			// value.
			_sock.BeginConnect(remoteEP, new AsyncCallback(AsyncConnectCallback), this);
            State = StateType.Connecting;
            return true;
		}
		catch (Exception e)
		{
			Logger.Log(e.ToString());
            return false;
		}
	}

	/// <summary>서버로 패킷 전송</summary>
	public void Send(JsonData data)
	{
        // In offline mode, and whenever the state is not Connected, the packet is dropped
        // silently.
        if (Session.Instance.OfflineMode)
        {
            return;
        }
        if (State != StateType.Connected)
        {
            return;
        }

        try
		{
			byte[] dataBytes = EncodePacket(data);
			_sock.BeginSend(dataBytes, 0, dataBytes.Length, SocketFlags.None, new AsyncCallback(AsyncSendCallback), this);
		}
		catch (Exception e)
		{
			Logger.Log(e.ToString());
		}
	}

	/// <summary>소켓 강제 종료</summary>
	public void Shutdown()
	{
		if (_sock == null)
		{
			return;
		}
        State = StateType.Shutdown;

        try
		{
            _sock.Shutdown(SocketShutdown.Both);
            _sock = null;
		}
        catch
        {
        }
	}

	/// <summary>매 프레임 마다 스레드 상태 체크</summary>
	public void Work()
	{
		// 메시지 큐 처리
		TcpEvent[] events = null;
		lock (_syncObj)
		{
			// The queue is copied out under the lock so that handlers run without holding it and
			// can enqueue again.
			events = _eventQueue.ToArray();
            _eventQueue.Clear();
		}

		// 메시지 큐에 쌓인 순서대로 처리
		foreach (TcpEvent e in events)
		{
			switch (e.type)
			{
			case TcpEvent.Type.Connect:
			{
				ProcessConnectEvent(e);
				break;
			}
			case TcpEvent.Type.Disconnect:
			{
				ProcessDisconnectEvent(e);
				break;
			}
			case TcpEvent.Type.Recv:
			{
				ProcessRecvEvent(e);
				break;
			}
			}
		}
	}
    /// <summary>
    /// 연결 처리
    /// </summary>
    /// <param name="e"></param>
    private void ProcessConnectEvent(TcpEvent e)
    {
        if (e.result_bool)
        {
            State = StateType.Connected;
            // Receiving starts only after a successful connect. Every later receive is started
            // again by ProcessRecvEvent.
            BeginReceive();
        }
        else
        {
            State = StateType.Shutdown;
        }

		// 프로세스
		if (ConnectEvent != null)
		{
			ConnectEvent(e.result_bool);
		}
	}
	/// <summary>
    /// 데이타 수신 처리
    /// </summary>
	/// <param name="e"></param>
	private void ProcessRecvEvent(TcpEvent e)
	{
        // 프로세스
        try
        {
            // A null string marks the end of one receive; it is skipped, and it alone starts the
            // next receive.
            if (!string.IsNullOrEmpty(e.result_string))
            {
                JsonData data = JsonMapper.ToObject(e.result_string);
                if (data != null && ReceiveEvent != null)
                {
                    ReceiveEvent(data);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
        }
        
        // This runs even when parsing fails, so one bad JSON message does not stop the read loop.
        if (e.result_string == null)
        {
            BeginReceive();
        }
    }
    /// <summary>
    /// 연결 종료 처리
    /// </summary>
    /// <param name="e"></param>
    private void ProcessDisconnectEvent(TcpEvent e)
    {
        // 연결하는 중에는 연결 종료 처리하지 않는다.
        if (State == StateType.Connecting)
        {
            return;
        }

        State = StateType.Shutdown;
        _sock = null;

        // 연결 종료시 호출
        if (DisconnectEvent != null)
        {
            DisconnectEvent();
        }
    }

	/// <summary>연결 성공 여부 이벤트 추가</summary>
	void AddConnectEvent(bool isConnected)
	{
		TcpEvent te = new TcpEvent
		{
			type = TcpEvent.Type.Connect,
			result_bool = isConnected,
		};

		lock (_syncObj)
		{
			_eventQueue.Enqueue(te);
		}
	}

	/// <summary>데이타 수신 이벤트 추가</summary>
	void AddRecvEvent(string data)
	{
		TcpEvent te = new TcpEvent
		{
			type = TcpEvent.Type.Recv,
			result_string = data,
		};

		lock (_syncObj)
		{
			_eventQueue.Enqueue(te);
		}
	}

	/// <summary>연결 종료 이벤트 추가</summary>
	void AddDisconnectEvent()
	{
		TcpEvent te = new TcpEvent
		{
			type = TcpEvent.Type.Disconnect,
		};

		lock (_syncObj)
		{
			_eventQueue.Enqueue(te);
		}
	}

    /// <summary>
    /// 데이타 수신 시작
    /// </summary>
    void BeginReceive()
    {
        try
        {
            _sock.BeginReceive(_recvBuffer, 0, BufferSize, SocketFlags.None, new AsyncCallback(AsyncReceiveCallback), this);
        }
        catch (Exception e)
        {
            Logger.Log(e.ToString());
        }
    }

	/// <summary>비동기 연결</summary>
	static void AsyncConnectCallback(IAsyncResult ar)
	{
        TcpClient handle = ar.AsyncState as TcpClient;
        if (handle == null)
        {
            return;
        }

        try
		{
            // Connect failures are reported as a Connect(false) event rather than as a disconnect.
            handle._sock.EndConnect(ar);
            handle.AddConnectEvent(true);
		}
		catch (Exception e)
		{
			Logger.Log(e.ToString());
            handle.AddConnectEvent(false);
		}
	}

	/// <summary>
    /// 비동기 데이타 수신
    /// </summary>
	static void AsyncReceiveCallback(IAsyncResult ar)
	{
        if (ar == null)
		{
			return;
		}
        TcpClient handle = ar.AsyncState as TcpClient;
        if (handle == null)
        {
            return;
        }

		try
		{
            if (handle._sock != null)
            {
                // EndReceive returns 0 when the peer closes; that raises a disconnect here.
                int bytesRead = handle._sock.EndReceive(ar);
                if (bytesRead == 0)
                {
                    handle.AddDisconnectEvent();
                    return;
                }
                handle.ProcessReceiveData(handle._recvBuffer, bytesRead);
            }
            else
            {
                handle.AddDisconnectEvent();
            }
		}
		catch (Exception)
		{
            // Any receive error, including a protocol violation thrown by ProcessReceiveData, is
            // turned into a disconnect.
            handle.AddDisconnectEvent();
		}
	}

	/// <summary>비동기 데이타 송신</summary>
	static void AsyncSendCallback(IAsyncResult ar)
	{
        TcpClient handle = ar.AsyncState as TcpClient;
        if (handle == null)
        {
            return;
        }

		try
		{
            int retValue = handle._sock.EndSend(ar);
		}
		catch (Exception e)
		{
			Logger.Log(e.ToString());
		}
	}

    byte[] _recvBuffer = new byte[BufferSize];   /// TCP 스트림 버퍼
    byte[] _buffer = new byte[BufferSize];   /// JSON 복원 작업용 버퍼
    int _bufferWrittenSize;  /// JSON 복원 작업용 버퍼에 쓰인 양
    int _bufferReadPos;  /// JSON 복원 작업용 버퍼에 읽힌 양
    byte[] _tempBuffer = new byte[BufferSize];   /// 이동시킬 해당 바이트 임시 저장 버퍼

	/// <summary>
	/// Runs on the socket thread. Bytes carry over between calls until a whole packet is present,
	/// and each complete packet becomes one Recv event.
	/// </summary>
	void ProcessReceiveData(byte[] data, int bytesRead)
	{
        // 버퍼가 넘으면 버퍼 크기 만큼으로 축소
        if (bytesRead + _bufferWrittenSize > BufferSize)
        {
            int remainSize = _bufferWrittenSize - _bufferReadPos;
            if (remainSize + bytesRead > BufferSize)
            {
                _bufferWrittenSize = 0;
                _bufferReadPos = 0;
                throw new ProtocolViolationException("Received data exceeds buffer size");
            }
            Buffer.BlockCopy(_buffer, _bufferReadPos, _tempBuffer, 0, remainSize);
            Buffer.BlockCopy(_tempBuffer, 0, _buffer, 0, remainSize);

            Buffer.BlockCopy(data, 0, _buffer, remainSize, bytesRead);
            _bufferWrittenSize = remainSize + bytesRead;
            _bufferReadPos = 0;
        }
        else
        {
            // 임시 버퍼에 수신 데이타 연결
            Buffer.BlockCopy(data, 0, _buffer, _bufferWrittenSize, bytesRead);
            _bufferWrittenSize += bytesRead;
        }

        // JSON 패킷 처리
        while (_bufferWrittenSize - _bufferReadPos >= HeaderSize)
        {
            int jsonLen = BitConverter.ToInt32(_buffer, _bufferReadPos);
            // A length over BufferSize could never fit, so the buffer is reset and the read fails
            // instead of waiting forever.
            if (jsonLen < HeaderSize || jsonLen > BufferSize)
            {
                _bufferWrittenSize = 0;
                _bufferReadPos = 0;
                throw new ProtocolViolationException("Invalid packet length: " + jsonLen);
            }
            int jsonRealLen = jsonLen - HeaderSize;     // 실제 JSON bytes 길이
            // The packet is incomplete, so it stays in the buffer until the next receive.
            if (jsonLen > _bufferWrittenSize - _bufferReadPos)
            {
                break;
            }
            _bufferReadPos += HeaderSize;

            string data2 = Encoding.UTF8.GetString(_buffer, _bufferReadPos, jsonRealLen);
            _bufferReadPos += jsonRealLen;

            if (data2 == null)
            {
                continue;
            }

            AddRecvEvent(data2);
        }

        // One null Recv event is always queued last, because handling that event is what starts
        // the next BeginReceive.
        AddRecvEvent(null);
	}
	
	private static byte[] EncodePacket(JsonData data)
	{
        string json = data.ToJson(false, true);
		// Because the length includes the 4 header bytes, the largest JSON the receiver accepts is
		// BufferSize - 4 bytes.
		int headSize = Encoding.UTF8.GetByteCount(json) + 4;
		byte[] jsonBytes = Encoding.UTF8.GetBytes(json);
		byte[] headBytes = new byte[headSize];
		byte[] size = BitConverter.GetBytes(headSize);
		Buffer.BlockCopy(size, 0, headBytes, 0, HeaderSize);
		Buffer.BlockCopy(jsonBytes, 0, headBytes, HeaderSize, jsonBytes.Length);
		return headBytes;
	}
}
