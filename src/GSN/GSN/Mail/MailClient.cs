using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;

namespace GSN.Mail
{
    /// <summary>
    /// A Line Based Mail Protocol Connection (POP3, IMAP) over TCP, turned to TLS where the Server offers it.
    /// </summary>
    abstract class MailClient
    {
        private TcpClient client;
        private Stream output;
        private BufferedStream input;

        protected string open(string server, int port)
        {
            client = new TcpClient(server, port);
            output = client.GetStream();
            input = new BufferedStream(output);
            return readLine();
        }

        /// <summary>
        /// Turns the Connection to TLS (after STARTTLS or STLS), checking the Server's Certificate.
        /// </summary>
        protected void startTls(string server)
        {
            SslStream tls = new SslStream(client.GetStream());
            tls.AuthenticateAsClient(server);
            output = tls;
            input = new BufferedStream(tls);
        }

        protected void close()
        {
            client.Close();
        }

        protected void writeLine(string line)
        {
            byte[] data = Encoding.UTF8.GetBytes(line + "\r\n");
            output.Write(data, 0, data.Length);
        }

        protected string readLine()
        {
            MemoryStream line = new MemoryStream();
            int b;
            while ((b = input.ReadByte()) != '\n')
            {
                if (b < 0)
                {
                    throw new IOException("Connection closed by the server.");
                }
                line.WriteByte((byte)b);
            }
            return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
        }

        protected string readBytes(int count)
        {
            byte[] data = new byte[count];
            for (int read = 0; read < count; )
            {
                int n = input.Read(data, read, count - read);
                if (n <= 0)
                {
                    throw new IOException("Connection closed by the server.");
                }
                read += n;
            }
            return Encoding.UTF8.GetString(data);
        }
    }
}
