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
			for (int i = 0; i < data.Length; i++)
				data[i] = (byte)(i % 251);
			File.WriteAllBytes(kit, data);

			autoupdate_kits kits = new autoupdate_kits();
			kits.kits[(int)autoupdate_kits.OS.LINUX].name = kit;
			kits.kits[(int)autoupdate_kits.OS.SUN].name = kit + ".missing";
			Assert.Equal(1, kits.UpdateChecksums());

			Assert.Equal("", kits.kits[(int)autoupdate_kits.OS.AIX].checksum);
			Assert.Equal("", kits.kits[(int)autoupdate_kits.OS.SUN].checksum);
			Assert.Equal("031060058154114120239165057203124122196117117240", kits.kits[(int)autoupdate_kits.OS.LINUX].checksum);
		}
	}
}
