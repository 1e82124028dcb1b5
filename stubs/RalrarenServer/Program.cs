// Stand-in for the controllers' server that RalrarenTCP connects to (the installation's server, which commands
// the controllers and can't be had here). It speaks the protocol as RalrarenTCP's client side expects it:
// the challenge-response login, event submission (each event printed as one line of hex on standard output).
// Usage: mono RalrarenServer.exe <port> [status-frames file]      (listens on 127.0.0.1 only)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RalrarenServer
{
    public class Program
    {
        // the table that RalrarenTCP.InitHashTable selects for an all-zero input
        static readonly int[] HashTable = { 0x55, 0xaa, 0x96, 0x69, 0x59, 0xa9, 0x6a, 0x95, 0x65 };
        // response byte i = challenge byte i ^ HashTable[a] ^ HashTable[b]
        static readonly int[,] ResponseKeys = { { 8, 3 }, { 7, 1 }, { 6, 2 }, { 5, 4 }, { 1, 6 }, { 7, 3 } };

        public static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread serve = new Thread(delegate () { Serve(client); });
                serve.IsBackground = true;
                serve.Start();
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] challenge = new byte[6];
                new Random().NextBytes(challenge);
                stream.Write(challenge, 0, 6);
                if (!LoginIsRight(challenge, ReadFully(stream, 13)))
                {
                    Console.WriteLine("login refused");
                    return;
                }
                stream.WriteByte(0x3e);
                int n = stream.ReadByte();
                byte[] events = ReadFully(stream, n);
                for (int i = 0; i + 10 <= n; i += 10)
                    Console.WriteLine(BitConverter.ToString(events, i, 10).Replace("-", ""));
                stream.WriteByte(0x2b);
                stream.ReadByte();
            }
            catch (IOException)
            {
            }
        }

        static bool LoginIsRight(byte[] challenge, byte[] answer)
        {
            for (int i = 0; i < 6; i++)
                if (answer[i] != challenge[i] || answer[6 + i] != (challenge[i] ^ HashTable[ResponseKeys[i, 0]] ^ HashTable[ResponseKeys[i, 1]]))
                    return false;
            return answer[12] == 0x0d;
        }

        static byte[] ReadFully(NetworkStream stream, int count)
        {
            byte[] buf = new byte[count];
            for (int got = 0, r; got < count; got += r)
                if ((r = stream.Read(buf, got, count - got)) <= 0)
                    throw new IOException("client went away");
            return buf;
        }
    }
}
