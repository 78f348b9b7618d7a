/*
 * Runs PatcherSocket against two local agent processes, one storing kits and one with updates off,
 * and checks each request's return code and text, including refused and reset connections. The
 * Agents fixture is built once for the class; it starts both processes and waits for each to print
 * its listening line, and Dispose kills them. Expected checksums come from the same
 * autoupdate_kits code the agent uses, so a matching send passes. Requests whose reply is not read
 * are checked by polling the agent's log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AutoUpdate;
using Xunit;

namespace AutoUpdate.Tests
{
	/* Two agent stand-ins (stubs/Agent), with updates on and off, each started in its own folder. */
	public class Agents : IDisposable
	{
		public int port;
		public int disabled_port;
		/// <summary>
		/// The updates-on agent runs in this folder, which is where it stores a kit sent with no
		/// scratch folder.
		/// </summary>
		public string folder = TempFolder();
		List<Process> processes = new List<Process>();

		public static string TempFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			return folder;
		}

		public static int FreePort()
		{
			// Port 0 lets the system pick an unused port; the listener is stopped at once, so the
			// number comes back with nothing listening on it, which the refused-connection checks
			// rely on.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public Agents()
		{
			port = Start("on", folder);
			disabled_port = Start("off", TempFolder());
		}

		int Start(string updates, string working_folder)
		{
			int agent_port = FreePort();
			string agent = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Agent.exe");
			// The version, patch id and release given here, 4.1.0, P12 and R4.1-7, are what the
			// query test expects back.
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + agent + "\" " + agent_port + " 4.1.0 P12 R4.1-7 " + updates);
			info.WorkingDirectory = working_folder;
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			Process process = Process.Start(info);
			processes.Add(process);
			// The agent prints one line once its listener has started, so reading it keeps tests
			// from connecting before the port is open.
			process.StandardOutput.ReadLine(); // listening
			return agent_port;
		}

		public void Dispose()
		{
			foreach (Process process in processes)
				process.Kill();
		}
	}

	public class PatcherSocketTests : IClassFixture<Agents>
	{
		readonly Agents agents;
		readonly PatcherSocket agent;

		public PatcherSocketTests(Agents agents)
		{
			this.agents = agents;
			agent = new PatcherSocket("localhost", "127.0.0.1", agents.port);
		}

		static string WriteKit(int size)
		{
			string kit = Path.Combine(Agents.TempFolder(), "kit.tar");
			byte[] data = new byte[size];
			new Random(size).NextBytes(data);
			File.WriteAllBytes(kit, data);
			return kit;
		}

		static string Checksum(string kit)
		{
			autoupdate_kits kits = new autoupdate_kits();
			kits.kits[(int)autoupdate_kits.OS.LINUX].name = kit;
			kits.UpdateChecksums();
			return kits.kits[(int)autoupdate_kits.OS.LINUX].checksum;
		}

		/* A peer that reads the request line, then resets the connection. */
		static int ResettingPeer()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			new Thread(() =>
			{
				Socket peer = listener.AcceptSocket();
				byte[] b = new byte[1];
				while (peer.Receive(b) == 1 && b[0] != '\n')
				{
				}
				// A zero linger time makes Close reset the connection instead of closing it
				// normally, once the request line has been read.
				peer.LingerState = new LingerOption(true, 0);
				peer.Close();
				listener.Stop();
			}).Start();
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		/* The requests that read no reply are served while the test goes on; until then the log
		 * may still be empty, which comes back as null. */
		string LogOnceItHas(params string[] texts)
		{
			string log = agent.GetUpdateScriptLog() ?? "";
			// At most 50 tries 100 ms apart, about five seconds; the last log is returned even if
			// a text never appeared, leaving the caller's assertion to fail.
			for (int i = 0; i < 50 && !texts.All(log.Contains); i++)
			{
				Thread.Sleep(100);
				log = agent.GetUpdateScriptLog() ?? "";
			}
			return log;
		}

		[Fact]
		public void Agent_queries_give_the_answer_or_the_connection_error()
		{
			string answer, status;
			Assert.Equal(1, agent.get_agent_version(out answer));
			Assert.Equal("4.1.0", answer);
			Assert.Equal(1, agent.get_agent_patch_id(out answer));
			Assert.Equal("P12", answer);
			Assert.Equal(1, new PatcherSocket("localhost", agents.port).get_agent_release(out answer));
			Assert.Equal("R4.1-7", answer);
			Assert.Equal(1, agent.get_agent_release(out answer, out status));
			Assert.Equal("R4.1-7", answer);
			// On success the status is empty; on failure the error text goes to status with this
			// overload, while the single-out form puts it in answer.
			Assert.Equal("", status);
			Assert.Equal(1, agent.get_avail_disk_space(Path.GetTempPath(), out answer));
			Assert.True(long.Parse(answer) > 0);
			Assert.Equal(1, agent.SendRequest("GET_AGENT_PATCH_ID\r\n", out answer));
			Assert.Equal("P12", answer);

			PatcherSocket nobody = new PatcherSocket("localhost", "127.0.0.1", Agents.FreePort());
			Assert.Equal(0, nobody.get_agent_version(out answer));
			Assert.Contains("refused", answer);
			Assert.Equal(0, nobody.get_agent_release(out answer, out status));
			Assert.Contains("refused", status);
		}

		[Fact]
		public void Send_UPDATE_DATA_stores_the_kit_and_gives_the_agents_status()
		{
			string kit = WriteKit(1300);
			string scratch = Agents.TempFolder();
			string status;
			Assert.Equal(1, agent.Send_UPDATE_DATA(kit, "linux.tar", scratch, Checksum(kit), true, out status));
			// The agent answers PASS, and the status handed back is this longer text.
			Assert.Equal("SUCCESS: Kit copied and script invoked.", status);
			Assert.Equal(File.ReadAllBytes(kit), File.ReadAllBytes(Path.Combine(scratch, "linux.tar")));

			// A made-up checksum, so the agent's comparison fails; the call still returns 1, with
			// the error in status.
			Assert.Equal(1, agent.Send_UPDATE_DATA(kit, "bad.tar", scratch, new string('0', 48), true, out status));
			Assert.Equal("ERROR: bad checksum", status);

			PatcherSocket disabled = new PatcherSocket("localhost", "127.0.0.1", agents.disabled_port);
			Assert.Equal(1, disabled.Send_UPDATE_DATA(kit, "off.tar", scratch, Checksum(kit), true, out status));
			Assert.StartsWith("ERROR:", status);
			Assert.Contains("disabled", status);
			Assert.False(File.Exists(Path.Combine(scratch, "off.tar")));

			string empty = WriteKit(0);
			// A zero-byte kit returns 0 with this status naming the file.
			Assert.Equal(0, agent.Send_UPDATE_DATA(empty, "empty.tar", scratch, "", true, out status));
			Assert.Equal("Patch File 0 bytes: " + empty, status);

			PatcherSocket resetting = new PatcherSocket("localhost", "127.0.0.1", ResettingPeer());
			Assert.Equal(0, resetting.Send_UPDATE_DATA(kit, "reset.tar", scratch, Checksum(kit), true, out status));
			Assert.Contains("reset", status);

			string log = agent.GetUpdateScriptLog();
			Assert.Contains("UPDATE_DATA linux.tar 1300 bytes: PASS", log);
			Assert.Contains("UPDATE_DATA bad.tar 1300 bytes: FAIL", log);
		}

		[Fact]
		public void Send_UPDATE_DATA_STREAM_sends_the_whole_kit()
		{
			string kit = WriteKit(2100);
			Assert.Null(agent.Send_UPDATE_DATA_STREAM(kit, "stream.tar"));
			LogOnceItHas("UPDATE_DATA stream.tar");
			Assert.Equal(File.ReadAllBytes(kit), File.ReadAllBytes(Path.Combine(agents.folder, "stream.tar")));

			Assert.Contains("refused", new PatcherSocket("localhost", Agents.FreePort()).Send_UPDATE_DATA_STREAM(kit, "none.tar"));
		}

		[Fact]
		public void GetConfData_gives_the_size_line_and_the_file()
		{
			string conf = Path.Combine(Agents.TempFolder(), "agent.conf");
			File.WriteAllText(conf, "port=7000\nlog=on\n");
			// The agent sends the size as a line, then the bytes: 17 is 9 + 1 for port=7000 and
			// its newline plus 6 + 1 for log=on and its newline.
			Assert.Equal("17\r\nport=7000\nlog=on\n", agent.GetConfData(conf));

			string longer = new string('x', 1500);
			File.WriteAllText(conf, longer);
			Assert.Equal("1500\r\n" + longer, agent.GetConfData(conf));
		}

		[Fact]
		public void Test_requests_reach_the_agents_log()
		{
			agent.SendSPD();
			agent.Send_FILELIST();
			agent.Send_REGISTRYKEYS();
			// These requests read no reply, so the texts are awaited in the log.
			string log = LogOnceItHas("<SPD>\n<SOFTWARE>\n", "<FILELIST>\n<FILE>\n", "<REGISTRYKEYS>\n<REGISTRYKEY>\n");
			Assert.Contains("<SPD>\n<SOFTWARE>\n", log);
			Assert.Contains("<FILELIST>\n<FILE>\n", log);
			Assert.Contains("<REGISTRYKEYS>\n<REGISTRYKEY>\n", log);
		}
	}
}
