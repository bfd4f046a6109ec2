using System;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;

namespace Selsatia.TCP
{
    /// <summary>
    /// Wraps one TCP socket in the Begin/End pattern. Connect blocks for up to one second. Received
    /// text reaches OnReceive from the receive callback, not from the caller's thread.
    /// </summary>
    public class TCPClientAsync
    {
        // ManualResetEvent instances signal completion.  
        private ManualResetEvent connectDone =
            new ManualResetEvent(false);
        /// <summary>
        /// sendDone and receiveDone are static, so every instance sets the same two events.
        /// connectDone belongs to a single instance.
        /// </summary>
        private static ManualResetEvent sendDone =
            new ManualResetEvent(false);
        private static ManualResetEvent receiveDone =
            new ManualResetEvent(false);

        // The response from the remote device.  
        private static String response = String.Empty;

        /// <summary>
        /// Fires the log message.
        /// </summary>
        public event LogMessage OnLogMessage = null;

        /// <summary>
        /// Fires the code received.
        /// </summary>
        public event InfoMessage OnReceive = null;

        private Socket _client;

        /// <summary>
        /// Initializes a new instance of the <see cref="TCPClientAsync"/> class.
        /// </summary>
        public TCPClientAsync() { }

        /// <summary>
        /// Starts a connection to the specified host and port.
        /// </summary>
        /// <param name="_host">The host address.</param>
        /// <param name="_port">The port.</param>
        /// <returns></returns>
        public bool Connect(string _host, int _port)
        {
            // Parse accepts only a literal address, not a host name. It throws before the previous
            // socket is closed, so a bad address leaves an existing connection open.
            IPAddress ipAddress = IPAddress.Parse(_host);
            IPEndPoint remoteEP = new IPEndPoint(ipAddress, _port);

            // Close a previous socket and reset its signal.
            Disconnect();

            // Create a TCP/IP socket.  
            _client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // Connect to the remote endpoint.  
            _client.BeginConnect(remoteEP, new AsyncCallback(ConnectCallback), _client);
            // True only if ConnectCallback sets the event within 1000 ms. On false the new socket
            // stays in _client and the attempt is not cancelled.
            return connectDone.WaitOne(1000);
        }

        /// <summary>
        /// Disconnects this listener.
        /// </summary>
        public void Disconnect()
        {
            if (_client != null)
            {
                // Shutdown throws on a socket that never connected, so it is skipped in that case.
                if (_client.Connected)
                    _client.Shutdown(SocketShutdown.Both);
                _client.Close();
                _client = null;
                // Without this reset a later Connect would see the old signal and return true
                // before its own callback ran.
                connectDone.Reset();
            }
        }

        /// <summary>
        /// Indicates whether socket is connected.
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            return _client != null && _client.Connected;
        }

        /// <summary>
        /// Completes the socket passed as state rather than _client, so a late callback still ends
        /// the attempt that started it.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.  
                Socket client = (Socket)ar.AsyncState;

                // Complete the connection.  
                client.EndConnect(ar);

                if (OnLogMessage != null)
                    OnLogMessage("Socket connected to " + client.RemoteEndPoint.ToString());

                // Signal that the connection has been made.  
                connectDone.Set();
            }
            catch (Exception e)
            {
                if (OnLogMessage != null)
                    OnLogMessage(e.ToString());
                // The event stays unset, so Connect's wait runs out and returns false.
                connectDone.Reset();
            }            
        }

        /// <summary>
        /// Starts the receiving of data.
        /// </summary>
        public void Receive()
        {
            // Starts one read chain that re-arms itself, so call it once per connection. Before
            // Connect _client is null, and the exception is only logged.
            try
            {
                // Create the state object.  
                StateObject state = new StateObject();
                state.workSocket = _client;

                // Begin receiving the data from the remote device.  
                _client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                    new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception e)
            {
                if (OnLogMessage != null)
                    OnLogMessage(e.ToString());
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the state object and the client socket   
                // from the asynchronous state object.  
                StateObject state = (StateObject)ar.AsyncState;
                Socket client = state.workSocket;

                // Read data from the remote device.  
                int bytesRead = client.EndReceive(ar);

                // Zero bytes means the peer closed its side, so no further read is started.
                if (bytesRead > 0)
                {
                    // There might be more data: the decoder keeps a character split between two reads.
                    char[] chars = new char[state.decoder.GetCharCount(state.buffer, 0, bytesRead)];
                    // Example: a 3-byte UTF-8 character split 2 and 1 across reads gives no char
                    // for the first 2 bytes. The decoder holds them and emits the character on the
                    // next read.
                    state.decoder.GetChars(state.buffer, 0, bytesRead, chars, 0);
                    String resp = new String(chars);

                    // Hand the data on, or store it while nobody listens.
                    if (OnReceive != null)
                        OnReceive(resp);
                    else
                        state.sb.Append(resp);

                    // Get the rest of the data.
                    if (client != null)
                    client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                        new AsyncCallback(ReceiveCallback), state);
                }
                else
                {
                    // All the data has arrived; put it in response.  
                    if (state.sb.Length > 1)
                    {
                        // Only text stored while OnReceive was null reaches here. It goes into a
                        // static field shared by all instances.
                        response = state.sb.ToString();
                        if (OnReceive != null)
                            OnReceive(response);
                    }
                    // Signal that all bytes have been received.  
                    receiveDone.Set();
                }
            }
            catch (Exception e)
            {
                // Any exception lands here and ends the read chain, because BeginReceive is not
                // called again. This includes one thrown by an OnReceive handler, or by EndReceive
                // after Disconnect.
                if (OnLogMessage != null)
                    OnLogMessage(e.ToString());
            }
        }

        /// <summary>
        /// Sends the specified string.
        /// </summary>
        /// <param name="data">The string.</param>
        public void Send(String data)
        {
            // Encoding.ASCII sends every character above 127 as '?', while the receive side
            // decodes UTF-8.
            try
            {
                // Convert the string data to byte data using ASCII encoding.  
                byte[] byteData = Encoding.ASCII.GetBytes(data);

                // Begin sending the data to the remote device.  
                _client.BeginSend(byteData, 0, byteData.Length, 0,
                    new AsyncCallback(SendCallback), _client);
            }
            catch (Exception e)
            {
                if (OnLogMessage != null)
                    OnLogMessage("Exeption on Send: " + e.ToString());
            }
        }

        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.  
                Socket client = (Socket)ar.AsyncState;

                // Complete sending the data to the remote device.  
                int bytesSent = client.EndSend(ar);
                if (OnLogMessage != null)
                    OnLogMessage("Sent " + bytesSent + " bytes to server.");

                // Signal that all bytes have been sent.  
                sendDone.Set();
            }
            catch (Exception e)
            {
                if (OnLogMessage != null)
                    OnLogMessage(e.ToString());
            }
        }
    }

    // State object for receiving data from remote device.  
    internal class StateObject
    {
        public Socket workSocket = null;
        /// <summary>
        /// 64 * 1024 = 65536 bytes, the most one read returns. Longer messages arrive over several
        /// callbacks, split at arbitrary points.
        /// </summary>
        public const int BufferSize = 64 * 1024; // 64 kb
        public byte[] buffer = new byte[BufferSize];
        public StringBuilder sb = new StringBuilder();
        /// <summary>
        /// The decoder is stateful, so each read chain needs its own.
        /// </summary>
        public Decoder decoder = Encoding.UTF8.GetDecoder();
    }
}
