/*
 * Checks that EncodeFile and DecodeFile round-trip a short text file, that the encoded bytes
 * differ from the plain ones, and that EncodeFile returns 0 when its output file exists.
 */
using System.IO;
using AutoUpdate;
using Xunit;

namespace AutoUpdate.Tests
{
	public class lib_fileTests
	{
		[Fact]
		public void EncodeFile_then_DecodeFile_gives_the_original_back()
		{
			string plain = Path.GetTempFileName();
			File.WriteAllText(plain, "update kit contents, a little over two AES blocks");
			lib_file f = new lib_file();
			Assert.Equal(1, f.EncodeFile(plain, plain + ".enc"));
			Assert.NotEqual(File.ReadAllBytes(plain), File.ReadAllBytes(plain + ".enc"));
			// Decoding reads the .enc file written just above, so it must run after EncodeFile.
			Assert.Equal(1, f.DecodeFile(plain + ".enc", plain + ".dec"));
			Assert.Equal(File.ReadAllBytes(plain), File.ReadAllBytes(plain + ".dec"));

			/* An output file that is already there is left as it is. */
			Assert.Equal(0, f.EncodeFile(plain, plain + ".dec"));
			Assert.Equal(File.ReadAllBytes(plain), File.ReadAllBytes(plain + ".dec"));
		}
	}
}
