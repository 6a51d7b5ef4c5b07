using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FlickrNet;
using Xunit;

public class WizardPageTests : TestBase
{
	[Fact]
	public void SettingsQuoteTheAlbumAndStoreANewPrivateSet()
	{
		AppConfig conf = SignedIn();
		conf.upload_album_title = "My Trip";
		conf.max_size = 800;
		// Login's Next is expected to pass once a token is held.
		Assert.True(new LoginPage { AppConfig = conf }.ClickNext());
		SettingsPage page = new SettingsPage { AppConfig = conf };
		page.OnEnterPage();
		// The album title becomes the default tag, quoted.
		Assert.Equal("\"My Trip\"", Find<TextBox>(page, "textBoxTags").Text);
		Assert.Equal("Photos larger than 800 x 800 pixels will be resized before uploading.", Find<Label>(page, "labelInfo").Text);
		Assert.True(Find<RadioButton>(page, "radioButtonNoSet").Checked);
		Assert.Equal("Don't Add to a Set", Find<RadioButton>(page, "radioButtonNoSet").Text);
		Assert.False(Find<RadioButton>(page, "radioButtonSelectSet").Enabled);
		Find<RadioButton>(page, "radioButtonCreateSet").Checked = true;
		Find<TextBox>(page, "textBoxPhotoSets").Text = "New Set";
		Find<RadioButton>(page, "radioButtonPrivate").Checked = true;
		Find<CheckBox>(page, "checkBoxIsFriends").Checked = true;
		// Creating a set replaces the album title with the new set's name and leaves photoset_id
		// empty.
		Assert.True(page.ClickNext());
		Assert.True(conf.create_new_photo_set);
		Assert.Equal("New Set", conf.upload_album_title);
		Assert.Equal("", conf.photoset_id);
		Assert.False(conf.is_public);
		Assert.True(conf.is_friends);
		Assert.False(conf.is_family);
		Assert.Equal("\"My Trip\"", conf.upload_tags);

		// An empty array, not only the service's null for no sets, must also disable selecting
		// one.
		conf.photosets.PhotosetCollection = new Photoset[0];
		page.OnEnterPage();
		Assert.False(Find<RadioButton>(page, "radioButtonSelectSet").Enabled);
	}

	[Fact]
	public void SettingsWithThreeSetsOnlyAddToAnExistingSet()
	{
		AppConfig conf = SignedIn();
		string photo_id = conf.flickr.UploadPicture(WritePhoto("a.png", 10, 10, ImageFormat.Png), "a", "", "");
		// Three sets share the one photo as primary; the test expects creating another to be
		// disabled and the first listed, Set 0, chosen.
		for (int i = 0; i < 3; i++) conf.flickr.PhotosetsCreate("Set " + i, photo_id);
		SettingsPage page = new SettingsPage { AppConfig = conf };
		page.OnEnterPage();
		Assert.False(Find<RadioButton>(page, "radioButtonCreateSet").Enabled);
		Assert.True(Find<RadioButton>(page, "radioButtonSelectSet").Checked);
		Assert.True(page.ClickNext());
		Assert.False(conf.create_new_photo_set);
		Assert.Equal("Set 0", conf.upload_album_title);
		Assert.Equal(conf.photosets.PhotosetCollection[0].PhotosetId, conf.photoset_id);
		Assert.True(conf.is_public);

		page.OnEnterPage();
		// Choosing no set afterwards clears the stored set id.
		Find<RadioButton>(page, "radioButtonNoSet").Checked = true;
		Assert.True(page.ClickNext());
		Assert.Equal("", conf.photoset_id);
	}

	/// <summary>
	/// Links the upload and finish pages as MainForm does and runs the upload to its end, cancelled
	/// before the first photo if asked; the page's controls must change on this thread only.
	/// </summary>
	FinishPage Upload(AppConfig conf, bool cancel = false)
	{
		conf.output_file = Path.Combine(Dir, "result.ini");
		FinishPage finish = new FinishPage { AppConfig = conf };
		UploadPage upload = new UploadPage { AppConfig = conf, NextPage = finish };
		// Creates the page's handle before the upload starts.
		upload.CreateControl();
		int thread = Thread.CurrentThread.ManagedThreadId;
		bool other_thread = false;
		// Flags any label change made off this thread.
		Find<Label>(upload, "labelName").TextChanged += delegate { other_thread |= Thread.CurrentThread.ManagedThreadId != thread; };
		bool done = false;
		upload.Updated += (sender, action) => { if (action == Page.Action.GoNext) done = true; };
		// Pausing before entering lets a cancel land before the first photo; Resume then lets the
		// upload go on.
		upload.Pause();
		upload.OnEnterPage();
		if (cancel) upload.ClickCancel();
		upload.Resume();
		Pump(() => done);
		Assert.False(other_thread);
		Assert.Equal(finish.Failed, upload.Failed);
		return finish;
	}

	[Fact]
	public void UploadCreatesTheSetShrinksAndWritesResults()
	{
		AppConfig conf = SignedIn();
		// 1600x1200 with MaxSize 1024 scales by 0.64 to 1024x768; the 300x500 PNG is under the
		// limit and kept; the GIF is a paletted image at the big size.
		string big = WritePhoto("big.jpg", 1600, 1200, ImageFormat.Jpeg);
		string small = WritePhoto("small.png", 300, 500, ImageFormat.Png);
		string palette = WritePhoto("palette.gif", 1600, 1200, ImageFormat.Gif);
		conf.LoadUploadList(WriteFile("list.ini", "Title = Trip\nMaxSize = 1024\n[Big]\nPath = " + big + "\n[Small]\nPath = " + small + "\n[Palette]\nPath = " + palette + "\n"));
		Assert.False(Upload(conf).Failed);
		Assert.Equal(0, conf.return_code);

		Photoset set = conf.flickr.PhotosetsGetList().PhotosetCollection.Single();
		Assert.Equal(new object[] { "Trip", 3, conf.photoset_id }, new object[] { set.Title, set.NumberOfPhotos, set.PhotosetId });

		string[] results = File.ReadAllLines(conf.output_file);
		// The results file opens with an empty section holding the title, then each photo's path,
		// size, dimensions and ID, with its URL lines in the lines skipped between sections.
		Assert.Equal(new[] { "[]", "Title = Trip", "", "[Big]", "Path = " + big, "Size = 0", "Width = 1024", "Height = 768", "ID = " + conf.upload_photos[0].photo_id }, results.Take(9));
		Assert.Equal(new[] { "[Small]", "Path = " + small, "Size = 0", "Width = 300", "Height = 500", "ID = " + conf.upload_photos[1].photo_id }, results.Skip(13).Take(6));
		Assert.Equal(new[] { "[Palette]", "Path = " + palette, "Size = 0", "Width = 1024", "Height = 768" }, results.Skip(23).Take(5));
		string[] links = results.Where(l => l.Contains("URL = ")).Select(l => l.Substring(l.IndexOf("= ") + 2)).ToArray();
		Assert.Equal(9, links.Length);
		Assert.All(links, l => Assert.True(File.Exists(new Uri(l).LocalPath) || Directory.Exists(new Uri(l).LocalPath), l));
	}

	[Fact]
	public void UnreadablePhotoRefusedOrCancelledUploadFailsWithoutResults()
	{
		AppConfig conf = SignedIn();
		conf.LoadUploadList(WriteFile("gone.ini", "[Gone]\nPath = " + Path.Combine(Dir, "gone.jpg") + "\n"));
		// A missing photo fails the upload, writes no results and sets return code 1.
		Assert.True(Upload(conf).Failed);
		Assert.False(File.Exists(conf.output_file));
		Assert.Equal(1, conf.return_code);

		conf = new AppConfig();
		conf.LoadUploadList(WriteFile("list.ini", "[One]\nPath = " + WritePhoto("one.png", 20, 20, ImageFormat.Png) + "\n"));
		// An empty token matches no issued one, so the service refuses its calls and the upload
		// fails.
		conf.flickr.AuthToken = "";
		Assert.True(Upload(conf).Failed);
		Assert.False(File.Exists(conf.output_file));

		conf = SignedIn();
		// one.png was written above; this run is cancelled before it is sent.
		conf.LoadUploadList(WriteFile("list.ini", "[One]\nPath = " + Path.Combine(Dir, "one.png") + "\n"));
		Assert.True(Upload(conf, true).Failed);
		Assert.False(File.Exists(conf.output_file));
		Assert.Equal(1, conf.return_code);
	}

	[Fact]
	public void FinishShowsCountAndAlbumOrFailure()
	{
		AppConfig conf = new AppConfig();
		conf.upload_album_title = "Trip";
		conf.upload_photos.Add(new AppConfig.Photo());
		FinishPage page = new FinishPage { AppConfig = conf };
		Assert.True(page.HasFinishButton && !page.HasCancelButton && !page.HasNextButton);
		page.UpdateData();
		Assert.Equal("Upload Completed", page.Caption);
		Assert.Equal("1 photo uploaded.", Find<Label>(page, "labelStatus").Text);
		Assert.Equal("Album: Trip", Find<Label>(page, "labelAlbum").Text);
		// A second photo switches the status to the plural.
		conf.upload_photos.Add(new AppConfig.Photo());
		page.UpdateData();
		Assert.Equal("2 photos uploaded.", Find<Label>(page, "labelStatus").Text);

		page.Failed = true;
		page.UpdateData();
		Assert.Equal("Upload Failed", page.Caption);
		Assert.Equal("Failed to upload photos.", Find<Label>(page, "labelStatus").Text);
	}
}
