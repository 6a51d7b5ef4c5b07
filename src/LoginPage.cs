/*
 * Wizard page that shows the Flickr account stored in app_conf and lets the user authorize or
 * switch accounts through AuthDialog. UpdateData shows or hides controls depending on whether the
 * username is empty. Entering the page with no username opens authorization at once. Next only
 * succeeds once CheckAuthToken passes, and then it loads the photo sets.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using FlickrNet;
using Size = System.Drawing.Size;

class LoginPage : Page
{
	private Label labelUserTag;
	private Label labelUsername;
	private Label labelInfo;
	private Label labelCaution;
	
	private Button buttonSwitch;

	public LoginPage()
	{
		// Only the Next and Cancel buttons are offered.
		_button_mask = BUTTON_NEXT|BUTTON_CANCEL;

		InitializeComponent();

		ValidateState();
	}
	
	private void InitializeComponent()
	{
		SuspendLayout();
		
		Caption = L10N.Get("LOGIN_TITLE");

		labelUserTag = new Label();
		labelUsername = new Label();
		labelInfo = new Label();
		labelCaution = new Label();
		
		buttonSwitch = new Button();

		Controls.Add(labelUserTag);
		Controls.Add(labelUsername);
		Controls.Add(labelInfo);
		Controls.Add(labelCaution);
		
		Controls.Add(buttonSwitch);

		int top = 60;
		int left = HasSidebar() ? SIDEBAR_IMAGE_WIDTH : 0;

		labelInfo.Location = new Point(left+8, top);
		labelInfo.Name = "labelInfo";
		labelInfo.Size = new Size(64, 64);
		labelInfo.TabStop = false;
		labelInfo.Text = L10N.Get("LOGIN_INFO_CONNECT");
		labelInfo.TextAlign = ContentAlignment.MiddleLeft;


		labelUserTag.AutoSize = true;
		labelUserTag.Location = new Point(left+16, top+labelInfo.Size.Height+24);
		labelUserTag.Name = "labelUserTag";
		labelUserTag.Size = new Size(72, 20);
		labelUserTag.TabStop = false;
		labelUserTag.Text = L10N.Get("LOGIN_USERNAME_LABEL");
		labelUserTag.TextAlign = ContentAlignment.MiddleRight;

		labelUsername.AutoSize = true;
		labelUsername.Cursor = Cursors.Default;
		labelUsername.ForeColor = SystemColors.HotTrack;
		labelUsername.Location = new Point(labelUserTag.Location.X+labelUserTag.Size.Width+4, labelUserTag.Location.Y);
		labelUsername.Name = "labelUsername";
		labelUsername.Size = new Size(144, labelUserTag.Size.Height);
		labelUsername.TabStop = false;
		labelUsername.TextAlign = ContentAlignment.MiddleLeft;
		labelUsername.Font = new Font("Tahoma", labelUsername.Font.Size, FontStyle.Bold, GraphicsUnit.Point);

		labelCaution.Location = new Point(left+8, top);
		labelCaution.Name = "labelCaution";
		labelCaution.Size = new Size(64, 64);
		labelCaution.TabStop = false;
		labelCaution.Text = L10N.Get("LOGIN_CAUTION");
		labelCaution.BackgroundImage = SystemIcons.Warning.ToBitmap();
		labelCaution.BackgroundImageLayout = ImageLayout.None;
		labelCaution.Padding = new Padding(labelCaution.BackgroundImage.Width+4, 0, 0, 0);
		labelCaution.ForeColor = System.Drawing.Color.DarkRed;
		labelCaution.TextAlign = ContentAlignment.TopLeft;
		labelCaution.Font = new Font(Font.Name, 8);
		
		buttonSwitch.Location = new Point(labelUsername.Location.X, labelUsername.Location.Y+labelUsername.Size.Height+16);
		buttonSwitch.Size = new Size(96, 23);
		buttonSwitch.AutoSize = true;
		buttonSwitch.Name = "buttonSwitch";
		buttonSwitch.TabIndex = 2;
		buttonSwitch.Text = L10N.Get("LOGIN_BUTTON_SWITCH");
		buttonSwitch.Enabled = true;
		buttonSwitch.Click += new EventHandler(buttonSwitch_Click);

		ResumeLayout(false);
	}
	
	protected override void OnResize(EventArgs args)
	{
		base.OnResize(args);
		ResizeFitRight(labelInfo, this, 8);
		ResizeFitRight(labelCaution, this, 8);
		// Both labels stretch to 8 pixels from the right edge, and the caution label sits 4 pixels
		// above the bottom of PageSize.
		labelCaution.Location = new Point(labelCaution.Location.X, PageSize.Height-labelCaution.Size.Height-4);
	}
	
	public override void OnEnterPage()
	{
		UpdateData();
		if (app_conf != null && app_conf.username == "")
		{	//Initial connect shortcut
			// The dialog opens on entry rather than waiting for Next.
			AuthorizeUser();
		}
	}
	public override void UpdateData()
	{
		if (app_conf == null) return;
		// An empty username means not connected. The switch button and user tag are then hidden,
		// and LOGIN_INFO_AUTH is formatted with APP_NAME as its argument.
		bool connected = (app_conf.username != "");
		buttonSwitch.Visible = connected;
		labelUserTag.Visible = connected;
		labelUsername.Text = app_conf.username;
		if (connected)
		{
			labelInfo.Text = L10N.Get("LOGIN_INFO_CONNECT");
		}
		else
		{
			labelInfo.Text = String.Format(L10N.Get("LOGIN_INFO_AUTH"), L10N.Get("APP_NAME"));
		}
	}
	
	protected override void ValidateState()
	{
		base.ValidateState();
		NotifyUpdated();
	}

	public override bool CanNext() { return true; }
	protected override bool HasSidebar() { return true; }
	
	public override bool ClickNext()
	{
		if (app_conf == null || app_conf.flickr == null) return false;
		else
		{
			Cursor.Current = Cursors.WaitCursor;
			// If the token fails, the user is sent to authorize and false keeps this page, so Next
			// has to be clicked again.
			if (app_conf.CheckAuthToken())
			{
				this.AppConfig.GetPhotoSets();
				return true;
			}
			else
			{
				AuthorizeUser();
				return false;
			}
		}
	}
	
	private bool AuthorizeUser()
	{
		DialogResult ret;
		// Each Retry result opens a new dialog. Only OK refreshes the display and saves the
		// authorization to the registry.
		do
		{
			AuthDialog auth = new AuthDialog();
			ret = auth.ShowDialog();
			auth.Dispose();
		}
		while (ret == DialogResult.Retry);
		
		if (ret == DialogResult.OK)
		{
			UpdateData();
			
			//Write to registry for future reuse
			this.AppConfig.WriteAuthRegistry();
			return true;
		}
		else	return false;
	}
	
	private void buttonSwitch_Click(Object sender, EventArgs e)
	{
		if (app_conf == null || app_conf.flickr == null) return;
		// Clearing these first makes UpdateData show the disconnected state, and it stays that way
		// if the dialog is cancelled.
		app_conf.username = "";
		app_conf.flickr.AuthToken = "";
		UpdateData();
		AuthorizeUser();
	}
}
