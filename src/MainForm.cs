/*
 * Wizard window that shows one page at a time from the chain Login, Settings, Upload, Finish, and
 * keeps the shared Next, Cancel and Finish buttons in step with the current page. Pages report
 * changes through their Updated event, which can advance the wizard or close it. Closing before
 * the finish page asks for confirmation and, if accepted, cancels the page and sets the exit code
 * to 1.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using FlickrNet;
using Size = System.Drawing.Size;

public class MainForm : Form {
	private Button buttonCancel;
	private Button buttonNext;
	private Button buttonFinish;
	private GroupBox groupBoxSep;
	private LoginPage pageLogin;
	private SettingsPage pageSettings;
	private UploadPage pageUpload;
	private FinishPage pageFinish;
	private Page[] pages;
	private Page current_page = null;
	private AppConfig app_conf = FlickrUploader.AppConfig;
	private Container components = null;

	public MainForm() {
		InitializeComponent();
		UpdateUI();
	}

	protected override void Dispose(bool disposing) {
		if (disposing && components != null) components.Dispose();
		base.Dispose(disposing);
	}

	// Designer generated code
	void InitializeComponent() {
		ResourceManager resources = new ResourceManager("App", this.GetType().Assembly);
		this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
		this.buttonCancel = new System.Windows.Forms.Button();
		this.buttonNext = new System.Windows.Forms.Button();
		this.buttonFinish = new System.Windows.Forms.Button();
		this.groupBoxSep = new System.Windows.Forms.GroupBox();
		this.SuspendLayout();
		// 
		// buttonNext
		//
		this.buttonNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonNext.Location = new System.Drawing.Point(292, 363);
		this.buttonNext.Name = "buttonNext";
		this.buttonNext.Size = new System.Drawing.Size(108, 23);
		this.buttonNext.TabIndex = 9;
		this.buttonNext.TabStop = true;
		this.buttonNext.Text = L10N.Get("BUTTON_NEXT");
		this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
		// 
		// buttonCancel
		// 
		this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonCancel.Location = new System.Drawing.Point(408, 363);
		this.buttonCancel.Name = "buttonCancel";
		this.buttonCancel.Size = new System.Drawing.Size(108, 23);
		this.buttonCancel.TabIndex = 10;
		this.buttonCancel.TabStop = true;
		this.buttonCancel.Text = L10N.Get("BUTTON_CANCEL");
		this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
		// 
		// buttonFinish
		// 
		this.buttonFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonFinish.Location = new System.Drawing.Point(408, 363);
		this.buttonFinish.Name = "buttonFinish";
		this.buttonFinish.Size = new System.Drawing.Size(108, 23);
		this.buttonFinish.TabIndex = 10;
		this.buttonFinish.TabStop = true;
		this.buttonFinish.Text = L10N.Get("BUTTON_FINISH");
		this.buttonFinish.Click += new System.EventHandler(this.buttonFinish_Click);
		// 
		// groupBoxSep
		// 
		this.groupBoxSep.Location = new System.Drawing.Point(4, 340);
		this.groupBoxSep.Name = "groupBoxSep";
		this.groupBoxSep.Size = new System.Drawing.Size(516, 8);
		this.groupBoxSep.TabStop = false;
		// 
		// MainForm
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
		this.BackColor = System.Drawing.SystemColors.Control;
		this.ClientSize = new System.Drawing.Size(524, 400);
		this.Controls.Add(this.buttonNext);
		this.Controls.Add(this.buttonCancel);
		this.Controls.Add(this.buttonFinish);
		this.Controls.Add(this.groupBoxSep);
		this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "MainForm";
		this.Text = L10N.Get("APP_NAME");
		this.AcceptButton = this.buttonNext;

		// User-defined
		this.pageLogin = new LoginPage();
		this.pageSettings = new SettingsPage();
		this.pageUpload = new UploadPage();
		this.pageFinish = new FinishPage();
		this.pages = new Page[] { pageLogin, pageSettings, pageUpload, pageFinish };
		pageLogin.NextPage = pageSettings;
		pageSettings.NextPage = pageUpload;
		pageUpload.NextPage = pageFinish;
		foreach (Page page in pages) {
			this.Controls.Add(page);
			page.AppConfig = app_conf;
			page.Location = new Point(0, 0);
			page.PageSize = new Size(524, 340);
			page.Updated += new Page.PageEventHandler(this.page_Updated);
		}

		this.ResumeLayout(false);
	}

	private void SetPage(Page page) {
		foreach (Page p in pages) p.Visible = false;
		page.Visible = true;
		page.UpdateData();
		if (current_page != null) current_page.OnLeavePage();
		current_page = page;
		if (current_page != null) current_page.OnEnterPage();
		UpdateUI();
	}

	private void UpdateUI() {
		if (current_page == null) return;
		buttonNext.Enabled = current_page.CanNext();
		buttonCancel.Enabled = current_page.CanCancel();
		// Next shows only when the page wants it and has a successor, so the last page hides it.
		buttonNext.Visible = current_page.HasNextButton && current_page.NextPage != null;
		buttonCancel.Visible = current_page.HasCancelButton;
		buttonFinish.Visible = current_page.HasFinishButton;
	}

	protected override void OnShown(EventArgs e) {
		SetPage(pageLogin);
	}

	private void buttonCancel_Click(object sender, EventArgs e) {
		Close();
	}

	private void buttonFinish_Click(object sender, EventArgs e) {
		Close();
	}

	private void buttonNext_Click(object sender, EventArgs e) {
		Cursor.Current = Cursors.WaitCursor;
		Page next_page = current_page.NextPage;
		if (current_page.ClickNext() && next_page != null) SetPage(next_page);
	}

	private void page_Updated(object sender, Page.Action action) {
		UpdateUI();
		switch (action) {
		case Page.Action.GoNext:
			if (current_page.CanNext()) SetPage(current_page.NextPage);
			break;
		case Page.Action.Close:
			// Making the finish page current lets OnFormClosing skip the confirmation.
			current_page = pageFinish;
			Close();
			break;
		}
	}

	protected override void OnFormClosing(FormClosingEventArgs e) {
		if (current_page == pageFinish) return;
		// The page is paused while the question is open and resumed afterwards whatever the
		// answer; No, the default button, keeps the window open.
		if (current_page != null) current_page.Pause();
		string message = L10N.Get("ASK_CANCEL");
		string caption = L10N.Get("APP_NAME");
		DialogResult result = MessageBox.Show(this, message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
		if (current_page != null) current_page.Resume();
		e.Cancel = (result == DialogResult.No);
		if (!e.Cancel && current_page != null) current_page.ClickCancel();
		if (!e.Cancel) app_conf.return_code = 1;	// cancel
 	}
}
