/*
 * Reports the upload result on the last wizard step. UpdateData fills two labels from app_conf,
 * choosing the text by the Failed flag, so Failed must be set before UpdateData runs. The labels
 * start to the right of the sidebar, and each resize stretches them to the page's right edge.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

/// <summary>
/// Last wizard step: tells whether the upload completed, with the photo count and album, or failed.
/// </summary>
class FinishPage : Page
{
	private Label labelStatus;
	private Label labelAlbum;

	private bool failed = false;

	public FinishPage()
	{
		_button_mask = BUTTON_FINISH;

		InitializeComponent();
	}

	private void InitializeComponent()
	{
		SuspendLayout();

		Caption = L10N.Get("FINISH_TITLE");

		labelStatus = new Label();
		labelAlbum = new Label();

		Controls.Add(labelStatus);
		Controls.Add(labelAlbum);

		int top = 60;
		int left = HasSidebar() ? SIDEBAR_IMAGE_WIDTH : 0;

		labelStatus.Location = new Point(left+8, top);
		labelStatus.Name = "labelStatus";
		labelStatus.Size = new Size(64, 24);
		labelStatus.TabStop = false;
		labelStatus.TextAlign = ContentAlignment.MiddleLeft;

		labelAlbum.Location = new Point(left+8, top+labelStatus.Size.Height+8);
		labelAlbum.Name = "labelAlbum";
		labelAlbum.Size = new Size(64, 24);
		labelAlbum.TabStop = false;
		labelAlbum.TextAlign = ContentAlignment.MiddleLeft;

		ResumeLayout(false);
	}

	protected override void OnResize(EventArgs args)
	{
		base.OnResize(args);
		ResizeFitRight(labelStatus, this, 8);
		ResizeFitRight(labelAlbum, this, 8);
	}

	public override bool Failed
	{
		get { return failed; }
		set { failed = value; }
	}

	protected override bool HasSidebar() { return true; }

	public override void UpdateData()
	{
		// Without a configuration the labels keep whatever text they already had.
		if (app_conf == null) return;
		if (failed)
		{
			Caption = L10N.Get("FINISH_TITLE_FAILED");
			labelStatus.Text = L10N.Get("FINISH_STATUS_FAILED");
			labelAlbum.Text = "";
		}
		else
		{
			int count = app_conf.upload_photos.Count;
			// A count of 1 picks the WORD_PHOTO word; 0 or 3 picks WORD_PHOTOS.
			labelStatus.Text = String.Format(L10N.Get("FINISH_STATUS_OK"), count, L10N.Get(count == 1 ? "WORD_PHOTO" : "WORD_PHOTOS"));
			labelAlbum.Text = String.Format(L10N.Get("FINISH_ALBUM_DESC"), app_conf.upload_album_title);
		}
	}
}
