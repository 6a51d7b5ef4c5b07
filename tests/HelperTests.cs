/*
 * Checks three helpers with fixed inputs: prefix lookup in a StringMap, fitting a size into a box,
 * and a password-based encrypt and decrypt round trip.
 */
using System.Drawing;
using Xunit;

public class HelperTests
{
	[Fact]
	public void KeysWithPrefixListsOnlyKeysStartingWithIt()
	{
		StringMap map = new StringMap { { "SETTING_TAGS", "" }, { "SETTING", "" }, { "SET", "" }, { "setting_x", "" }, { "UPLOAD_SETTING", "" } };
		Assert.Equal(new[] { "SETTING_TAGS", "SETTING" }, map.KeysWithPrefix("SETTING"));
		Assert.Empty(map.KeysWithPrefix("NONE"));
	}

	/// <summary>
	/// Wide case: 4000x3000 in a 1024 box scales by 1024/4000 = 0.256, giving 1024x768; a zero side
	/// gives 0x0.
	/// </summary>
	[Theory]
	[InlineData(800, 600, 1024, 1024, 800, 600)]	// smaller: never enlarged
	[InlineData(4000, 3000, 1024, 1024, 1024, 768)]	// wide
	[InlineData(3000, 4000, 1024, 1024, 768, 1024)]	// tall
	[InlineData(2000, 1000, 400, 200, 400, 200)]	// same ratio as the box
	[InlineData(800, 600, 0, 1024, 0, 0)]	// zero box
	public void ShrinkToFitKeepsTheRatioInsideTheBox(int w, int h, int bw, int bh, int ew, int eh)
	{
		Assert.Equal(new Size(ew, eh), Helper.GetShrinkToFitSize(new Size(w, h), new Size(bw, bh)));
	}

	[Fact]
	public void EncryptedTextDecryptsBackWithTheSamePassword()
	{
		string cipher = Helper.Encrypt("alice token-123", "GPS");
		Assert.DoesNotContain("alice", cipher);
		// The same text and password must give the same cipher.
		Assert.Equal(cipher, Helper.Encrypt("alice token-123", "GPS"));
		Assert.Equal("alice token-123", Helper.Decrypt(cipher, "GPS"));
	}
}
