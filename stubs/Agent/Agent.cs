/*
 * Stand-in for the monitor agent that runs on each node, so that PatcherSocket can be run here.
 *
 *   mono Agent.exe port version patch_id release [on|off]
 *
 * It listens on 127.0.0.1 at the port and serves each connection on its own thread, one request
 * a connection, doing the work for real: it answers with the version, patch id and release it was
 * started with and with the free space of a folder's drive; it stores an update kit in the scratch
 * folder that the request names (or the folder it was started in) and checks the kit's checksum
 * with the library's own autoupdate_kits, unless started with updates "off"; it sends a file, and
 * it keeps a log of the updates and of the lists that the test requests send.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AutoUpdate;

namespace Agent
{
	class Program
	{
		static string version;
		static string patch_id;
		static string release;
		static bool updates_enabled;
		static StringBuilder log = new StringBuilder();

		static void Main(string[] args)
		{
			version = args[1];
			patch_id = args[2];
			release = args[3];
			updates_enabled = args.Length < 5 || args[4] != "off";

			TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			listener.Start();
			Console.WriteLine("Agent listening on 127.0.0.1:" + args[0]);
			while (true)
			{
				Thread thread = new Thread(Serve);
				thread.IsBackground = true;
				thread.Start(listener.AcceptSocket());
			}
		}

		static void Serve(object client)
		{
			try
			{
				using (NetworkStream stream = new NetworkStream((Socket)client, true))
				{
					string request = ReadLine(stream);
					string word = request.Split(' ')[0];
					string rest = request.Substring(word.Length).Trim();
					switch (word)
					{
						case "GET_AGENT_VERSION":
							Send(stream, version);
							break;
						case "GET_AGENT_PATCH_ID":
							Send(stream, patch_id);
							break;
						case "GET_AGENT_RELEASE":
							Send(stream, release);
							break;
						case "<DISKSPACE>":
							Send(stream, new DriveInfo(rest).AvailableFreeSpace.ToString());
							break;
						case "<UPDATE_DATA>":
							Update(stream, rest);
							break;
						case "<GET_UPDATE_SCRIPT_LOGFILE>":
							ReadLine(stream);
							lock (log)
							{
								Send(stream, log.ToString());
							}
							break;
						case "GETFILE":
							byte[] data = File.ReadAllBytes(rest);
							Send(stream, data.Length + "\r\n");
							stream.Write(data, 0, data.Length);
							break;
						case "<SPD>":
						case "<FILELIST>":
						case "<REGISTRYKEYS>":
							/* The body runs up to the closing tag. */
							StringBuilder body = new StringBuilder(word);
							string line;
							while ((line = ReadLine(stream)) != "</" + word.Substring(1))
							{
								body.Append("\n" + line);
							}
							AddToLog(body.ToString());
							break;
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}

		/* name size checksum ["scratch folder"], then an ack, then size bytes, then the status. */
		static void Update(NetworkStream stream, string header)
		{
			string[] words = header.Split(' ');
			string name = words[0];
			long size = long.Parse(words[1]);
			int quote = header.IndexOf('"');
			string folder = quote >= 0 ? header.Substring(quote + 1).TrimEnd('"') : Environment.CurrentDirectory;
			Send(stream, "ACK\r\n");

			byte[] data = new byte[size];
			for (int got = 0; got < size; )
			{
				int n = stream.Read(data, got, (int)(size - got));
				if (n <= 0)
					throw new IOException("kit cut short: " + name);
				got += n;
			}

			string status = "DISABLED";
			if (updates_enabled)
			{
				string path = Path.Combine(folder, name);
				File.WriteAllBytes(path, data);
				autoupdate_kits kits = new autoupdate_kits();
				kits.kits[0].name = path;
				kits.UpdateChecksums();
				status = kits.kits[0].checksum == words[2] ? "PASS" : "FAIL";
			}
			AddToLog("UPDATE_DATA " + name + " " + size + " bytes: " + status);
			Send(stream, status + "\r\n");
		}

		static string ReadLine(NetworkStream stream)
		{
			StringBuilder line = new StringBuilder();
			int b;
			while ((b = stream.ReadByte()) != '\n')
			{
				if (b < 0)
					throw new IOException("connection closed");
				line.Append((char)b);
			}
			return line.ToString().TrimEnd('\r');
		}

		static void Send(NetworkStream stream, string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		static void AddToLog(string text)
		{
			lock (log)
			{
				log.Append(text + "\n");
			}
		}
	}
}
