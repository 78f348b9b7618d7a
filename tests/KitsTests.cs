/*
 * Checks that UpdateChecksums fills a checksum only for kits that are named and present: an
 * unnamed slot and a slot naming a missing file keep an empty checksum, two different small files
 * get different checksums, and a 2000-byte file yields a fixed digit string.
 */
using System.IO;
using AutoUpdate;
using Xunit;

namespace AutoUpdate.Tests
{
	public class KitsTests
	{
		[Fact]
		public void UpdateChecksums_fills_named_kits_only()
		{
			string kit = Path.GetTempFileName();
			byte[] data = new byte[2000];
			// Bytes run 0 to 250 and then repeat, so the file and its expected checksum are the
			// same on every run.
			for (int i = 0; i < data.Length; i++)
				data[i] = (byte)(i % 251);
			File.WriteAllBytes(kit, data);

			autoupdate_kits kits = new autoupdate_kits();
			kits.kits[(int)autoupdate_kits.OS.LINUX].name = kit;
			kits.kits[(int)autoupdate_kits.OS.SUN].name = kit + ".missing";
			/* Two small kits that differ must not share a checksum. */
			kits.kits[(int)autoupdate_kits.OS.HPUX].name = Path.GetTempFileName();
			kits.kits[(int)autoupdate_kits.OS.TRU64].name = Path.GetTempFileName();
			File.WriteAllText(kits.kits[(int)autoupdate_kits.OS.HPUX].name, "kit a");
			File.WriteAllText(kits.kits[(int)autoupdate_kits.OS.TRU64].name, "kit b");
			Assert.Equal(1, kits.UpdateChecksums());

			Assert.Equal("", kits.kits[(int)autoupdate_kits.OS.AIX].checksum);
			Assert.Equal("", kits.kits[(int)autoupdate_kits.OS.SUN].checksum);
			Assert.NotEqual(kits.kits[(int)autoupdate_kits.OS.HPUX].checksum, kits.kits[(int)autoupdate_kits.OS.TRU64].checksum);
			/* The first 832 bytes, encrypted: the last block depends on all of them. */
			string checksum = kits.kits[(int)autoupdate_kits.OS.LINUX].checksum;
			// 2496 characters, 832 times 3, for the 2000-byte kit.
			Assert.Equal(832 * 3, checksum.Length);
			Assert.StartsWith("203146249138164154088097223234132078189153229198", checksum);
			Assert.EndsWith("211215197197182064018219245135079044210046207052", checksum);
		}
	}
}
