using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace CommonCS
{
    // State object for receiving data from remote device.
    public class StateObject 
    {
        // Client socket.
        public Socket workSocket = null;
        // Size of receive buffer.
        public const int BufferSize = 256;
        // Receive buffer.
        public byte[] buffer = new byte[BufferSize];
        // Received data string.
        public StringBuilder sb = new StringBuilder();
    }

    // Asynchronous client
    public class AsynchronousClient
    {
        public Socket client;
        private ClientForm parentForm;
        private int port = ClientConfig.ServerPort;

        /// <summary>
        /// connectDone is reset before each connect and sendDone before each send; receiveDone is
        /// never reset, so once set, later waits on it return at once.
        /// </summary>
        public ManualResetEvent connectDone = new ManualResetEvent(false);
        public ManualResetEvent sendDone = new ManualResetEvent(false);
        public ManualResetEvent receiveDone = new ManualResetEvent(false);

        private String response = String.Empty;

        public AsynchronousClient(ClientForm form)
        {
            parentForm = form;
        }

        public void StartClient()
        {
            // Create a TCP/IP socket.
            try 
            {
                // Dns.Resolve is obsolete; the first address returned is used even if several come
                // back.
                IPHostEntry ipHostInfo = System.Net.Dns.Resolve(ClientConfig.ServerAddress);
                System.Net.IPAddress ipAddress = ipHostInfo.AddressList[0];
                System.Net.IPEndPoint remoteEP = new System.Net.IPEndPoint(ipAddress,port);
                // The socket is IPv4 only, so an IPv6 first address would fail to connect.
                client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                connectDone.Reset();
                client.BeginConnect( remoteEP,new AsyncCallback(ConnectCallback), client);
	            connectDone.WaitOne(10000,false);	// waits up to 10 seconds for the connection
	            // A connection that failed or did not come in time is thrown to the caller.
	            if (!client.Connected)
	                throw new SocketException((int)SocketError.NotConnected);
            }
            catch (Exception e) 
            {
                Console.WriteLine( e.ToString());
                throw;
            }

        }

        /// <summary>
        /// Runs on a thread-pool thread, so the form receives UpdateUI calls off the UI thread.
        /// </summary>
        public void ConnectCallback(IAsyncResult ar) 
        {
            try 
            {              
                // Retrieve the socket from the state object.
                Socket client = (Socket) ar.AsyncState;
                // Complete the connection.
                client.EndConnect(ar);
                Console.WriteLine("Socket connected to {0}",
                    client.RemoteEndPoint.ToString());
                parentForm.UpdateUI("Socket connected to "+client.RemoteEndPoint.ToString()+"\r\n");
                // Signal that the connection has been made.
                connectDone.Set();
            } 
            catch (Exception e) 
            {
                Console.WriteLine(e.ToString());
                connectDone.Set();      // a failed connect ends StartClient's wait at once
            }
        }

        public void Receive(Socket client) 
        {
            try 
            {
                // Create the state object.
                StateObject state = new StateObject();
                state.workSocket = client;
                // Begin receiving the data from the remote device.
				client.BeginReceive( state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReceiveCallback), state);
            } 
            catch (Exception e) 
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Each completed read handles its text, then starts the next read, so reading continues
        /// until the server sends zero bytes.
        /// </summary>
        public void ReceiveCallback( IAsyncResult ar ) 
        {
            try {
                // Retrieve the state object and the client socket 
                // from the asynchronous state object.
                StateObject state = (StateObject) ar.AsyncState;
                Socket client = state.workSocket;

                // Read data from the remote device.
                int bytesRead = client.EndReceive(ar);

                // Zero bytes means the remote side closed the connection; any text still buffered
                // is passed on and receiveDone is released.
                if (bytesRead > 0) 
                {
                    // There might be more data, so store the data received so far.
                    state.sb.Append(Encoding.ASCII.GetString(state.buffer,0,bytesRead));

                    // Pass the accumulated data on once an end of line marker has arrived.
                    string recvdata=state.sb.ToString();
                    // The whole buffer up to now is forwarded once the marker appears anywhere in
                    // it, including text that came after the marker in the same read.
                    if(recvdata.IndexOf("<EOL>")>-1)
                    {		
                        parentForm.UpdateUI(recvdata+"\r\n");
                
                        state.sb.Remove(0,state.sb.Length); 
                                   
                    }

                    // Get the rest of the data, once this read's text is handled.
                    client.BeginReceive(state.buffer,0,StateObject.BufferSize,0,new AsyncCallback(ReceiveCallback), state);

                } 
                else
                {
                    // incase the receive callback is given an empty message thats not a problem
                    
                    if (state.sb.Length > 1) 
                    {
                        response = state.sb.ToString();
                        
                        parentForm.UpdateUI(response);
                    }
                    // Signal that all bytes have been received.
                    receiveDone.Set();
                    
                }
            } 
            catch (Exception e) 
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Characters outside ASCII are sent as '?'.
        /// </summary>
        public void Send( Socket client, String data) 
        {
            // Convert the string data to byte data using ASCII encoding.
            byte[] byteData = System.Text.Encoding.ASCII.GetBytes(data);
                        
            sendDone.Reset();
            client.BeginSend(byteData,0,byteData.Length,0,new AsyncCallback(SendCallback), client);
        }

        public void SendCallback(IAsyncResult ar) 
        {
            try 
            {
                // Retrieve the socket from the state object.
                Socket client = (Socket) ar.AsyncState;
		        // Complete sending the data to the remote device.
                int bytesSent = client.EndSend(ar);
                Console.WriteLine("Sent {0} bytes to server.", bytesSent);
                // Signal that all bytes have been sent.
                sendDone.Set();
            } 
            catch (Exception e) 
            {
                Console.WriteLine(e.ToString());
            }
        }

	    /// <summary>
	    /// Shuts the connection down, disconnects and closes the socket.
	    /// </summary>
	    public void EndClient()
	    {
	        client.Shutdown(SocketShutdown.Both);
            client.Disconnect(false);
      		client.Close();
	    }
    }
}
