/*
 * Tests start-up: reading the upload list, Main's answer to bad arguments, loading localized
 * strings, and cancelling the wizard.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

public class StartTests : TestBase
{
	/// <summary>
	/// Text after # and spaces around keys and values are dropped; keys before the first section
	/// belong to the album, each section is a photo named by its header, and "path" in lowercase
	/// still counts.
	/// </summary>
	const string List = "# made by the host program\n Title = My Trip   # album\n  MaxSize  = 800\n\n[One]\n Path = /photos/a.jpg\nSummary = first one\n[Two]\npath=/photos/b.png\n";

	[Fact]
	public void LoadUploadListReadsAlbumAndPhotos()
	{
		AppConfig conf = new AppConfig();
		Assert.True(conf.LoadUploadList(WriteFile("list.ini", List)));
		Assert.Equal("My Trip", conf.upload_album_title);
		Assert.Equal(800, conf.max_size);
		Assert.Equal(new[] { "One", "Two" }, conf.upload_photos.ConvertAll(p => p.title));
		Assert.Equal("/photos/a.jpg", conf.upload_photos[0].path);
		Assert.Equal("first one", conf.upload_photos[0].summary);
		Assert.Equal("/photos/b.png", conf.upload_photos[1].path);

		// A MaxSize that is not a number makes loading fail.
		Assert.False(new AppConfig().LoadUploadList(WriteFile("bad.ini", "MaxSize = large\n[One]\nPath = a.jpg\n")));
	}

	[Fact]
	public void MainRefusesBadArgumentsWithMinusOne()
	{
		string no_photos = WriteFile("empty.ini", "Title = Nothing\n");
		string output = Path.Combine(Dir, "result.ini");
		// A list with no photos, with or without an output path, and a missing list file must each
		// return -1 and write nothing.
		foreach (string[] args in new[] { new[] { no_photos }, new[] { no_photos, output }, new[] { Path.Combine(Dir, "missing.ini"), output } })
			Assert.Equal(-1, RunAnswering(() => FlickrUploader.Main(args), DialogResult.OK));
		Assert.False(File.Exists(output));
	}

	[Fact]
	public void LoadOverridesDefaultsFromDefaultAndLocaleSections()
	{
		try
		{
			new AppConfig();
			string file = WriteFile("Strings.ini", "[DEFAULT]\nAPP_NAME = Uploader\nBUTTON_NEXT = Next\n[FRA]\nbutton_next = Suivant\\nplus # comment\n[DEU]\nAPP_NAME = Hochlader\n");
			// The locale matches [FRA] in any case, \n turns into CRLF, [DEU] is ignored and a key
			// missing from the file keeps its built-in text.
			Assert.True(L10N.Load(file, "fra"));
			Assert.Equal("Uploader", L10N.Get("APP_NAME"));
			Assert.Equal("Suivant\r\nplus", L10N.Get("button_next"));
			Assert.Equal("&Back", L10N.Get("BUTTON_BACK"));
		}
		finally
		{
			new AppConfig();
		}
	}

	[Fact]
	public void CancelAsksAndExitsWithOneOnlyOnYes()
	{
		SignedIn().WriteAuthRegistry();
		try
		{
			string list = WriteFile("list.ini", "[One]\nPath = a.jpg\n");
			// The first question is answered No and the wizard stays; the second Yes.
			Assert.Equal(1, RunAnswering(() => FlickrUploader.Main(new[] { "-l", "ENU", list, Path.Combine(Dir, "result.ini") }), DialogResult.No, DialogResult.Yes));
		}
		finally
		{
			new AppConfig().RemoveAuthRegistry();
		}
	}
}
