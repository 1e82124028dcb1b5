// Stand-in for the controllers' server that RalrarenTCP connects to (the installation's server, which commands
// the controllers and can't be had here). It speaks the protocol as RalrarenTCP's client side expects it:
// the challenge-response login, event submission (each event printed as one line of hex on standard output)
// and status: each frame of the status-frames file (one a line, hex: address high, address low, status bytes)
// sent as a length byte and the frame, about once a second, the file re-read each round.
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

        static String FramesFile;

        public static void Main(string[] args)
        {
            FramesFile = args.Length > 1 ? args[1] : null;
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
                if (n < 0)
                    return;
                if (n != 1)     // 1 asks for status; else the byte count of the events that follow
                {
                    byte[] events = ReadFully(stream, n);
                    for (int i = 0; i + 10 <= n; i += 10)
                        Console.WriteLine(BitConverter.ToString(events, i, 10).Replace("-", ""));
                    stream.WriteByte(0x2b);
                    if (stream.ReadByte() != 1)     // the client's mode: 1 stays for status
                        return;
                }
                while (!client.Client.Poll(0, SelectMode.SelectRead))     // until the client's 0 or its leaving
                {
                    if (File.Exists(FramesFile))
                        foreach (String line in File.ReadAllLines(FramesFile))
                        {
                            String hex = line.Replace(" ", "");
                            byte[] frame = new byte[hex.Length / 2 + 1];
                            frame[0] = (byte)(hex.Length / 2);
                            for (int i = 1; i < frame.Length; i++)
                                frame[i] = Convert.ToByte(hex.Substring(i * 2 - 2, 2), 16);
                            if (frame[0] > 0)
                                stream.Write(frame, 0, frame.Length);
                        }
                    Thread.Sleep(1000);
                }
            }
            catch (IOException)     // the client went away
            {
            }
            catch (Exception e)     // a bad line in the frames file
            {
                Console.Error.WriteLine(e.Message);
            }
            finally
            {
                client.Close();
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
