/*
 * Dialog that walks the user through browser authorization for the shared AppConfig. Authorize
 * asks for a sign-in URL, opens it, and swaps in a Continue button at the same spot. Continue
 * exchanges the frob for a token and sets DialogResult to OK on success, or to Retry on failure or
 * when no client exists.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FlickrNet;

public class AuthDialog : Form {
	private Label labelInfo;
	private Button buttonAuth;
	private Button buttonContinue;
	private Button buttonCancel;
	private IContainer components = null;

	public AuthDialog() {
		InitializeComponent();
	}

	protected override void Dispose(bool disposing) {
		if (disposing && (components != null)) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent() {
		this.labelInfo = new System.Windows.Forms.Label();
		this.buttonAuth = new System.Windows.Forms.Button();
		this.buttonContinue = new System.Windows.Forms.Button();
		this.buttonCancel = new System.Windows.Forms.Button();
		this.SuspendLayout();
		// 
		// labelInfo
		// 
		this.labelInfo.Location = new System.Drawing.Point(11, 8);
		this.labelInfo.Name = "labelInfo";
		this.labelInfo.Size = new System.Drawing.Size(292, 69);
		this.labelInfo.TabIndex = 0;
		this.labelInfo.Text = string.Format(L10N.Get("AUTH_REQUEST"), L10N.Get("APP_NAME"));
		this.labelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// buttonAuth
		// 
		this.buttonAuth.Location = new System.Drawing.Point(51, 98);
		this.buttonAuth.Name = "buttonAuth";
		this.buttonAuth.Size = new System.Drawing.Size(117, 23);
		this.buttonAuth.TabIndex = 1;
		this.buttonAuth.Text = L10N.Get("BUTTON_AUTHORIZE");
		this.buttonAuth.UseVisualStyleBackColor = true;
		this.buttonAuth.Click += new System.EventHandler(this.buttonAuth_Click);
		// 
		// buttonContinue
		//
		this.buttonContinue.Location = buttonAuth.Location;
		this.buttonContinue.Name = "buttonContinue";
		this.buttonContinue.Size = buttonAuth.Size;
		this.buttonContinue.TabIndex = 1;
		this.buttonContinue.Text = L10N.Get("BUTTON_CONTINUE");
		this.buttonContinue.UseVisualStyleBackColor = true;
		this.buttonContinue.Click += new System.EventHandler(this.buttonContinue_Click);
		this.buttonContinue.Visible = false;
		// 
		// buttonCancel
		// 
		this.buttonCancel.Location = new System.Drawing.Point(174, 98);
		this.buttonCancel.Name = "buttonCancel";
		this.buttonCancel.Size = new System.Drawing.Size(90, 23);
		this.buttonCancel.TabIndex = 2;
		this.buttonCancel.Text = L10N.Get("BUTTON_CANCEL");
		this.buttonCancel.UseVisualStyleBackColor = true;
		this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
		// 
		// AuthDialog
		// 
		this.Controls.Add(buttonCancel);
		this.Controls.Add(buttonAuth);
		this.Controls.Add(buttonContinue);
		this.Controls.Add(labelInfo);
		this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);

		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(314, 155);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "AuthDialog";
		this.Padding = new System.Windows.Forms.Padding(8);
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = string.Format(L10N.Get("AUTH_TITLE"), L10N.Get("APP_NAME"));
		this.ResumeLayout(false);
	}

	private void buttonCancel_Click(object sender, EventArgs e) {
		this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.Close();
	}

	private void buttonAuth_Click(object sender, EventArgs e) {
		AppConfig app_conf = FlickrUploader.AppConfig;
		if (app_conf == null || app_conf.flickr == null) {
			this.DialogResult = DialogResult.Retry;
		} else {
			Cursor.Current = Cursors.WaitCursor;
			string url = app_conf.GetAuthUrl();
			// No frob could be had: Authorize stays, to be tried again or cancelled.
			if (url == "") return;
			string text = "[InternetShortcut]\r\nURL=" + url;
			// A temporary .url file is opened through the shell so the default browser handles the
			// link; it is deleted right after, and a failed launch is ignored.
			string path = Path.GetTempPath() + Path.GetRandomFileName() + ".url";
			Helper.WriteTextFile(path, text);
			try { Process.Start(path); } catch {}
			File.Delete(path);
			labelInfo.Text = L10N.Get("AUTH_CONTINUE");
			buttonAuth.Visible = false;
			buttonContinue.Visible = true;
			buttonContinue.Focus();
		}
	}

	private void buttonContinue_Click(object sender, EventArgs e) {
		AppConfig app_conf = FlickrUploader.AppConfig;
		if (app_conf == null || app_conf.flickr == null) {
			this.DialogResult = DialogResult.Retry;
		} else {
			string token = app_conf.GetAuthToken();
			if (token != "") {
				this.DialogResult = DialogResult.OK;
			} else {
				this.DialogResult = DialogResult.Retry;
			}
		}
	}
}
