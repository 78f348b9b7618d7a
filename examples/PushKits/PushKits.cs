/*
 * Pushes the chosen update kits to the agents of the site's nodes:
 *
 *   mono PushKits.exe kit_root db_server agent_port
 */
using System;
using System.Data;
using AutoUpdate;

namespace PushKits
{
	class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			// The first argument is the folder the form starts from; the chosen kits and the
			// possibly changed root come back in the form's fields.
			UpdateKitsForm form = new UpdateKitsForm(args[0]);
			form.ShowDialog();
			// return_value is 1 only after Ok, so a cancelled form ends the run with exit code 1
			// before any database work.
			if (form.return_value != 1)
				return 1;

			autoupdate_kits kits = new autoupdate_kits();
			kits.kit_root = form.kit_root;
			kits.kits[(int)autoupdate_kits.OS.AIX].name = form.kit_aix;
			kits.kits[(int)autoupdate_kits.OS.HPUX].name = form.kit_hp;
			kits.kits[(int)autoupdate_kits.OS.LINUX].name = form.kit_linux;
			kits.kits[(int)autoupdate_kits.OS.SUN].name = form.kit_sun;
			kits.kits[(int)autoupdate_kits.OS.TRU64].name = form.kit_tru64;
			kits.kits[(int)autoupdate_kits.OS.VMS].name = form.kit_vms;
			kits.kits[(int)autoupdate_kits.OS.WINDOWS].name = form.kit_windows;
			// Checksums are computed once, before the loop, because each kit's checksum is sent
			// with it to every node that gets it.
			kits.UpdateChecksums();

			Patcher_DB db = new Patcher_DB();
			db.InitConnection(args[1]);
			if (db.Query(db.default_query_string) == 0)
				return 1;

			foreach (DataRow node in db.dataSet.Tables["nodelist"].Rows)
			{
				string name = node["name"].ToString();
				// A node gets the kit whose osname matches its own; a slot the form left empty has
				// a zero-length name and is reported instead of sent.
				autoupdate_kit_unit kit = Array.Find(kits.kits, k => k.osname == node["osname"].ToString());
				if (kit == null || kit.name.Length == 0)
				{
					Console.WriteLine(name + ": no kit for " + node["osname"]);
					continue;
				}

				PatcherSocket agent = new PatcherSocket(name, node["rawip"].ToString(), int.Parse(args[2]));
				// Keeps only the file name after either separator: C:\kits\linux.tar gives
				// linux.tar, and a name with no separator gives -1 + 1 = 0, the whole name.
				string remote_file = kit.name.Substring(kit.name.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
				string status, release;
				agent.Send_UPDATE_DATA(kit.name, remote_file, node["scratchDir"].ToString(), kit.checksum, true, out status);
				Console.WriteLine(name + ": " + status);
				agent.get_agent_release(out release);
				Console.WriteLine(name + ": agent release " + release);
			}
			return 0;
		}
	}
}
