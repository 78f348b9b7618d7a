/*
 * Keeps one kit record per operating system, indexed by casting an OS value to int, with a file
 * name, an OS label and a checksum. UpdateChecksums reads the start of each named kit file through
 * lib_file, passes those bytes to EncodeByte, and stores the resulting digest as a decimal string.
 */
using System.Windows.Forms;

namespace AutoUpdate
{
	public class autoupdate_kit_unit
	{
		public string name;
		public string osname;
		public string checksum;
		public bool have_kit;
		public autoupdate_kit_unit()
		{
			name = "";
			osname = "";
			checksum = "";
			have_kit = false;
		}
		
	}
	public class autoupdate_kits
	{
		public int n_kits;
		public autoupdate_kit_unit[] kits;
		public string kit_root;
		public autoupdate_kits()
		{
			// This count must match the number of OS values, or the indexed assignments below go
			// out of range.
			n_kits = 7; // AIX HP-UX LINUX SOLARIS TRU64 VMS WINDOWS
			kit_root = @"C:\";
			kits = new autoupdate_kit_unit[n_kits];
			for (int i = 0; i < n_kits; i++)
			{
				kits[i] = new autoupdate_kit_unit();
			}
			kits[(int)OS.AIX].osname = "AIX";
			kits[(int)OS.HPUX].osname = "HP-UX";
			kits[(int)OS.LINUX].osname = "LINUX";
			kits[(int)OS.SUN].osname = "SUN";
			kits[(int)OS.TRU64].osname = "TRU64";
			kits[(int)OS.VMS].osname = "VMS";
			kits[(int)OS.WINDOWS].osname = "WINDOWS";
		}
		public enum OS
		{
			AIX,
			HPUX,
			LINUX,
			SUN,
			TRU64,
			VMS,
            WINDOWS,

		}
		public int UpdateChecksums() 
		{
			for (int i = 0; i < n_kits; i++)
			{
				string fname = kits[i].name;
				// Kits with an empty name are skipped and keep their previous checksum.
				if (fname.Length > 0)
				{
					lib_file f = new lib_file(fname);

					string chk;
					int ostatus = f.open(out chk);
					// A nonzero result from open is treated as success; on zero the kit's checksum
					// is left unchanged.
					if (ostatus != 0)
					{
					// At most 52 blocks of 16 bytes (832) are read, stopping once readnextblock
					// returns zero or less; bytes never filled stay zero.
					byte[] data = new byte[52 * 16];
					byte[] block = null;
					ostatus = 1;
					int data_index;
					// we wont use blocksize to be more efficient as we are just reading 832 bytes
					for (data_index = 0; data_index < 52 && ostatus > 0; data_index++)
					{
						ostatus = f.readnextblock(out block, 16);
						block.CopyTo(data, data_index * 16);
					}
					f.close();

					byte[] digest;
					
					f.EncodeByte(data,out digest);
                    
                    // convert the digest to a checksum for transmission
					string s;
					s = "";
					// Each digest byte becomes exactly three zero-padded decimal digits: bytes 7,
					// 45 and 200 give 007045200.
					for (int j = 0; j < digest.Length; j++)
					{
					int n = digest[j];
					if(n>=100)
							s += n.ToString();
					else if(n>=10)
					{
						s += "0";
							s += n.ToString();
					}
					else
					{
						s += "00";
							s += n.ToString();
					}
    
					}
					kits[i].checksum = s;
					}
					f = null;
				}
			}
			return 1;
		}
	}
}
