using System;
using System.Threading;
using System.Windows.Forms;

namespace CommonCS
{
    /// <summary>
    /// Handles the socket communication between a client form and the server.
    /// </summary>
    public class ClientSocketProcessor 
    {
        public ClientForm parentForm;
        public AsynchronousClient Client;
        public Thread ReceivingThread;

        // constructor for creating a client socket processor bound to a specific form
        public ClientSocketProcessor(ClientForm Form)
        {
            parentForm = Form;
            Client = new AsynchronousClient(Form);
        }

        //connects a specific client to the server
        public void Connect()
        {
            // StartClient waits up to ten seconds and throws when the socket did not connect.
            Client.StartClient();

            Client.Send(Client.client, "CLIENT_CONNECT " + ClientConfig.ClientName + " <EOF>");
            Client.sendDone.WaitOne(10000,false);	// waits up to 10 seconds for the message to go

        }

        // creates a new thread that awaits incoming data within the receive callback method
        private void InternalReceive()
        {
            Client.Receive(Client.client);
            // Blocks this worker thread until the server closes the connection, which keeps it
            // alive for the read loop.
            Client.receiveDone.WaitOne();

        }
        public void Receive()
        {
            ReceivingThread = new Thread(new ThreadStart(InternalReceive));
            ReceivingThread.Start();
        }

        // closes the connection to the server, notifying it of the disconnect
        public void Close()
        {
            if (ReceivingThread != null)
            {
                // Aborting the thread does not cancel the pending asynchronous read on the socket.
                ReceivingThread.Abort();
                ReceivingThread = null;     // so the Send below does not reconnect and receive again
            }

            if (Client.client != null)
            {
                try
                {                    
                    Client.client.Disconnect(false);
                    // The disconnect message goes over a new connection because the old one was
                    // just disconnected.
                    Client.StartClient();           // open another connection to the server

                    this.Send("CLIENT_DISCONNECT " + ClientConfig.ClientName+" <EOF>");
                    Client.sendDone.WaitOne(10000,false);	// waits up to 10 seconds for the message to go

                    Client.client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                    Client.client.Disconnect(false);
               }
                catch (Exception e)
                {
                    Logger.Trace(1, e.ToString());
              }
               
            }
        }

        public void Send(string data)
        {
            // With a receive thread running, each send drops the current connection, reconnects,
            // sends and starts a fresh receive thread.
            if (ReceivingThread != null)
            {
                ReceivingThread.Abort();
                Client.client.Disconnect(false);
                Client.StartClient();
                Client.Send(Client.client, data) ;
                this.Receive() ;
            }
            else
            {
                Client.Send(Client.client, data);
            }
        }

        // static method that processes commands issued by the user aka saving, loading transcripts, etc
        // plugin the appropriate calls for client user
	    public static void ProcessClientCommand(string command, AsynchronousClient Client, ClientForm Form )
	    {
    	}
        // static method that processes commands issued by the admin user
	    public static void ProcessAdminCommand(string command, AsynchronousClient Client,ClientForm Form)
	    {            
	    }
    }
}
