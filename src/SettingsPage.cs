/*
 * Collects upload options on one wizard page: tags, which photo set to use, and privacy flags.
 * OnEnterPage fills the tag box from the configured album title and loads the set list. The two
 * CheckedChanged handlers keep the dependent controls enabled or visible as the radio choices
 * change. ClickNext copies the choices into app_conf for the upload that follows, and OnResize
 * reflows the groups to the page width.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Drawing;

internal class SettingsPage : Page
{
    GroupBox groupBoxTag;
    Label labelTagDesc;
    TextBox textBoxTags;
    GroupBox groupPhotoSets;
    RadioButton radioButtonNoSet;
    RadioButton radioButtonCreateSet;
    RadioButton radioButtonSelectSet;
    ComboBox comboBoxPhotoSets;
    TextBox textBoxPhotoSets;
    GroupBox groupPrivacy;
    RadioButton radioButtonPublic;
    RadioButton radioButtonPrivate;
    CheckBox checkBoxIsFamily;
    CheckBox checkBoxIsFriends;

    Label labelInfo;

    public SettingsPage()
    {
        _button_mask =
            BUTTON_CANCEL |
            BUTTON_NEXT;

        InitializeComponent();
        ValidateState();
    }

    /// <summary>
    /// Builds the controls top-down, placing each one relative to the one above it. For example,
    /// the set list box sits at Y 60+18+4 = 82 inside its group. The text box for a new set name
    /// reuses that exact location and size, so only one of the two shows at a time.
    /// </summary>
    void InitializeComponent()
    {
        this.SuspendLayout();

        this.Caption = L10N.Get("SETTING_TITLE");

        groupBoxTag = new GroupBox();
        textBoxTags = new TextBox();
        labelTagDesc = new Label();
        groupPhotoSets = new GroupBox();
        radioButtonNoSet = new RadioButton();
        radioButtonCreateSet = new RadioButton();
        radioButtonSelectSet = new RadioButton();
        comboBoxPhotoSets = new ComboBox();
        textBoxPhotoSets = new TextBox();
        groupPrivacy = new GroupBox();
        radioButtonPrivate = new RadioButton();
        radioButtonPublic = new RadioButton();
        checkBoxIsFriends = new CheckBox();
        checkBoxIsFamily = new CheckBox();
        labelInfo = new Label();

        this.Controls.Add(groupBoxTag);
        this.Controls.Add(groupPhotoSets);
        this.Controls.Add(groupPrivacy);
        this.Controls.Add(labelInfo);

        int y = 64;

        groupBoxTag.Controls.Add(labelTagDesc);
        groupBoxTag.Controls.Add(textBoxTags);

        groupBoxTag.Location = new Point(10, y);
        groupBoxTag.Name = "groupBoxTag";
        groupBoxTag.Size = new System.Drawing.Size(410, 98);
        groupBoxTag.TabStop = false;
        groupBoxTag.Text = L10N.Get("SETTING_TAGS");

        labelTagDesc.Location = new System.Drawing.Point(10, 16);
        labelTagDesc.Name = "labelTagDesc";
        labelTagDesc.Size = new System.Drawing.Size(398, 36);
        labelTagDesc.TabStop = false;
        labelTagDesc.Text = L10N.Get("SETTING_TAGS_DESC");
        labelTagDesc.TextAlign = ContentAlignment.MiddleLeft;

        textBoxTags.Location = new Point(10,
            labelTagDesc.Location.Y + labelTagDesc.Size.Height + 2);
        textBoxTags.Multiline = true;
        textBoxTags.AcceptsReturn = true;
        textBoxTags.Name = "textBoxTags";
        textBoxTags.Size = new System.Drawing.Size(398, 34);
        textBoxTags.TabIndex = 0;
        textBoxTags.ImeMode = ImeMode.On;

        groupPhotoSets.Controls.Add(radioButtonNoSet);
        groupPhotoSets.Controls.Add(radioButtonCreateSet);
        groupPhotoSets.Controls.Add(radioButtonSelectSet);
        groupPhotoSets.Controls.Add(comboBoxPhotoSets);
        groupPhotoSets.Controls.Add(textBoxPhotoSets);

        groupPhotoSets.Location = new System.Drawing.Point(
            groupBoxTag.Location.X,
            groupBoxTag.Location.Y + groupBoxTag.Size.Height + 8);
        groupPhotoSets.Name = "groupBoxTag";
        groupPhotoSets.Size = new System.Drawing.Size(200, 110);
        groupPhotoSets.TabStop = false;
        groupPhotoSets.Text = L10N.Get("SETTING_PHOTO_SETS");

        radioButtonNoSet.AutoSize = true;
        radioButtonNoSet.Location = new System.Drawing.Point(8, 18);
        radioButtonNoSet.Name = "radioButtonNoSet";
        radioButtonNoSet.Size = new System.Drawing.Size(60, 18);
        radioButtonNoSet.TabIndex = 1;
        radioButtonNoSet.TabStop = true;
        radioButtonNoSet.Text = L10N.Get("SETTING_DONT_ADD_SET");
        radioButtonNoSet.UseVisualStyleBackColor = true;
        radioButtonNoSet.CheckedChanged += new System.EventHandler(radioButtonCreateSet_CheckedChanged);
        radioButtonNoSet.TextAlign = ContentAlignment.TopLeft;
        radioButtonNoSet.FlatStyle = System.Windows.Forms.FlatStyle.System;

        radioButtonCreateSet.AutoSize = true;
        radioButtonCreateSet.Location = new System.Drawing.Point(radioButtonNoSet.Location.X,
            radioButtonNoSet.Location.Y + radioButtonNoSet.Size.Height + 6);
        radioButtonCreateSet.Name = "radioButtonCreateSet";
        radioButtonCreateSet.Size = new System.Drawing.Size(60, 18);
        radioButtonCreateSet.TabIndex = 1;
        radioButtonCreateSet.TabStop = true;
        radioButtonCreateSet.Text = L10N.Get("SETTING_CREATE_SET");
        radioButtonCreateSet.UseVisualStyleBackColor = true;
        radioButtonCreateSet.CheckedChanged += new System.EventHandler(radioButtonCreateSet_CheckedChanged);
        radioButtonCreateSet.TextAlign = ContentAlignment.TopLeft;
        radioButtonCreateSet.FlatStyle = System.Windows.Forms.FlatStyle.System;

        radioButtonSelectSet.AutoSize = true;
        radioButtonSelectSet.Location = new System.Drawing.Point(radioButtonCreateSet.Location.X,
            radioButtonCreateSet.Location.Y + radioButtonCreateSet.Size.Height);
        radioButtonSelectSet.Name = "radioButtonSelectSet";
        radioButtonSelectSet.Size = new System.Drawing.Size(60, 18);
        radioButtonSelectSet.TabIndex = 2;
        radioButtonSelectSet.TabStop = true;
        radioButtonSelectSet.Text = L10N.Get("SETTING_SELECT_SET");
        radioButtonSelectSet.UseVisualStyleBackColor = true;
        radioButtonSelectSet.TextAlign = ContentAlignment.TopLeft;
        radioButtonSelectSet.FlatStyle = System.Windows.Forms.FlatStyle.System;

        comboBoxPhotoSets.FormattingEnabled = true;
        comboBoxPhotoSets.Location = new System.Drawing.Point(radioButtonSelectSet.Location.X + 16,
            radioButtonSelectSet.Location.Y + radioButtonSelectSet.Size.Height + 4);
        comboBoxPhotoSets.Name = "comboBoxPhotoSets";
        comboBoxPhotoSets.Size = new System.Drawing.Size(168, 21);
        comboBoxPhotoSets.TabIndex = 3;
        comboBoxPhotoSets.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxPhotoSets.Visible = false;

        textBoxPhotoSets.Location = comboBoxPhotoSets.Location;
        textBoxPhotoSets.Name = "textBoxPhotoSets";
        textBoxPhotoSets.Size = comboBoxPhotoSets.Size;
        textBoxPhotoSets.TabIndex = 3;
        textBoxPhotoSets.ImeMode = ImeMode.On;

        groupPrivacy.Controls.Add(radioButtonPublic);
        groupPrivacy.Controls.Add(radioButtonPrivate);
        groupPrivacy.Controls.Add(checkBoxIsFamily);
        groupPrivacy.Controls.Add(checkBoxIsFriends);

        groupPrivacy.Location = new Point(groupPhotoSets.Location.X + groupPhotoSets.Size.Width + 16,
            groupPhotoSets.Location.Y);
        groupPrivacy.Name = "groupPrivacy";
        groupPrivacy.Size = new System.Drawing.Size(200, 112);
        groupPrivacy.TabStop = false;
        groupPrivacy.Text = L10N.Get("SETTING_PRIVACY");

        radioButtonPrivate.AutoSize = true;
        radioButtonPrivate.Location = new System.Drawing.Point(8, 18);
        radioButtonPrivate.Name = "radioButtonPrivate";
        radioButtonPrivate.Size = new System.Drawing.Size(59, 17);
        radioButtonPrivate.TabIndex = 5;
        radioButtonPrivate.TabStop = true;
        radioButtonPrivate.Text = L10N.Get("SETTING_PRIVATE");
        radioButtonPrivate.UseVisualStyleBackColor = true;
        radioButtonPrivate.CheckedChanged += new EventHandler(radioButtonPrivate_CheckedChanged);

        checkBoxIsFriends.AutoSize = true;
        checkBoxIsFriends.Location = new System.Drawing.Point(radioButtonPrivate.Location.X + 16, radioButtonPrivate.Location.Y + radioButtonPrivate.Size.Height);
        checkBoxIsFriends.Name = "checkBoxIsFriends";
        checkBoxIsFriends.Size = new System.Drawing.Size(101, 17);
        checkBoxIsFriends.TabIndex = 7;
        checkBoxIsFriends.Text = L10N.Get("SETTING_FRIENDS_CAN_SEE");
        checkBoxIsFriends.UseVisualStyleBackColor = true;
        checkBoxIsFriends.Enabled = false;

        checkBoxIsFamily.AutoSize = true;
        checkBoxIsFamily.Location = new System.Drawing.Point(checkBoxIsFriends.Location.X, checkBoxIsFriends.Location.Y + checkBoxIsFriends.Size.Height);
        checkBoxIsFamily.Name = "checkBoxIsFamily";
        checkBoxIsFamily.Size = new System.Drawing.Size(96, 17);
        checkBoxIsFamily.TabIndex = 8;
        checkBoxIsFamily.Text = L10N.Get("SETTING_FAMILY_CAN_SEE");
        checkBoxIsFamily.UseVisualStyleBackColor = true;
        checkBoxIsFamily.Enabled = false;

        radioButtonPublic.AutoSize = true;
        radioButtonPublic.Location = new System.Drawing.Point(radioButtonPrivate.Location.X, checkBoxIsFamily.Location.Y + checkBoxIsFamily.Size.Height);
        radioButtonPublic.Name = "radioButtonPublic";
        radioButtonPublic.Size = new System.Drawing.Size(52, 17);
        radioButtonPublic.TabIndex = 6;
        radioButtonPublic.TabStop = true;
        radioButtonPublic.Text = L10N.Get("SETTING_PUBLIC");
        radioButtonPublic.Checked = true;
        radioButtonPublic.UseVisualStyleBackColor = true;

        labelInfo.AutoSize = false;
        labelInfo.Location = new System.Drawing.Point(8,
            groupPrivacy.Location.Y + groupPrivacy.Size.Height);
        labelInfo.Name = "labelInfo";
        labelInfo.Size = new System.Drawing.Size(64, 32);
        labelInfo.TabStop = false;
        labelInfo.ForeColor = System.Drawing.Color.DarkBlue;
        labelInfo.TextAlign = ContentAlignment.MiddleLeft;

        // override system font
        foreach (Control c in this.Controls)
        {
            GroupBox g = c as GroupBox;
            if (g != null)
            {
                foreach (Control d in g.Controls)
                {
                    d.Font = this.Font;
                }
            }
        }

        this.ResumeLayout(false);
    }

    protected override void OnResize(EventArgs args)
    {
        base.OnResize(args);

        Page.ResizeFitHorz(groupBoxTag, this);
        Page.ResizeFitHorz(labelTagDesc, groupBoxTag);
        Page.ResizeFitHorz(textBoxTags, groupBoxTag);

        // Photo sets takes the width left after the privacy group and margins. A 440-wide page
        // with a 200-wide privacy group gives 208, and privacy then starts at 10+208+12 = 230.
        groupPhotoSets.Size = new Size(this.PageSize.Width - groupPrivacy.Width - 32, groupPhotoSets.Height);

        groupPrivacy.Location = new Point(groupPhotoSets.Location.X + groupPhotoSets.Width + 12, groupPhotoSets.Location.Y);
        
        ResizeFitRight(comboBoxPhotoSets, groupPhotoSets, 10);
        ResizeFitRight(textBoxPhotoSets, groupPhotoSets, 10);

        // Both groups get the same height, set by whichever content reaches lower. With the
        // initial sizes the list box ends at 82+21 = 103 and the Public radio at 69+17 = 86, so
        // both groups become 111 high.
        int bottomPos = Math.Max(comboBoxPhotoSets.Location.Y + comboBoxPhotoSets.Size.Height,
                    radioButtonPublic.Location.Y + radioButtonPublic.Size.Height);
        groupPhotoSets.Size = new Size(groupPhotoSets.Size.Width, bottomPos + 8);
        groupPrivacy.Size = new Size(groupPrivacy.Size.Width, bottomPos + 8);

        labelInfo.Location = new Point(8, groupPrivacy.Location.Y + groupPrivacy.Size.Height);
        // labelInfo takes whatever height is left below the groups.
        int y = page_size.Height - groupPrivacy.Location.Y - groupPrivacy.Size.Height;
        labelInfo.Size = new Size(64, y);
        Page.ResizeFitRight(labelInfo, this, 8);
    }

    override protected void ValidateState()
    {
        base.ValidateState();

        this.NotifyUpdated();
    }

    public override bool CanNext()
    {
        return true;
    }

    public override void OnEnterPage()
    {
        if (app_conf != null)
        {
            string album = app_conf.upload_album_title;

            // A title containing whitespace is wrapped in double quotes before it becomes the
            // default tag text, so My Trip becomes "My Trip".
            if (Regex.IsMatch(album, @"\s"))
            {
                album = string.Format(@"""{0}""", album);
            }

            textBoxTags.Text = album;
        }

        if (app_conf.max_size > 0)
        {
            labelInfo.Text = string.Format(L10N.Get("SETTING_RESIZE_INFO"),
                app_conf.max_size, app_conf.max_size);
        }

        // Checking No set also fires the CheckedChanged handler, which resets list and text box
        // visibility before the list is refilled.
        radioButtonNoSet.Checked = true;
        comboBoxPhotoSets.Items.Clear();

        FlickrNet.Photosets photoSets = this.AppConfig.GetPhotoSets();
        if (photoSets == null || photoSets.PhotosetCollection == null)
        {
            return;
        }

        // At or over the set limit, creating a set is disabled and choosing an existing one is
        // preselected.
        if (photoSets.PhotosetCollection.Length >= AppConfig.MAX_PHOTOSETS)
        {
            textBoxPhotoSets.Enabled = false;
            radioButtonCreateSet.Enabled = false;
            radioButtonSelectSet.Checked = true;
        }

        foreach (FlickrNet.Photoset set in photoSets.PhotosetCollection)
        {
            string s = string.Format("{0} ({1})", set.Title, set.NumberOfPhotos);
            comboBoxPhotoSets.Items.Add(s);
        }

        if (comboBoxPhotoSets.Items.Count > 0)
        {
            comboBoxPhotoSets.SelectedIndex = 0;
        }
    }
    public override bool ClickNext()
    {
        bool create_new = radioButtonCreateSet.Checked;
        bool is_public = radioButtonPublic.Checked;

        if (create_new)
        {
            // create new photo set
            app_conf.upload_album_title = textBoxPhotoSets.Text;
            app_conf.create_new_photo_set = (app_conf.upload_album_title != "");
            app_conf.photoset_id = "";
        }
        else
        {
            // select existing photo set; with no set chosen, an earlier choice is dropped
            app_conf.photoset_id = "";

            if (app_conf.photosets != null &&
                app_conf.photosets.PhotosetCollection != null &&
                radioButtonSelectSet.Checked)
            {
                // The list index is used directly as a position in the collection, so the list
                // entries must be in the collection's order.
                FlickrNet.Photoset set =
                    app_conf.photosets.PhotosetCollection[comboBoxPhotoSets.SelectedIndex];
                app_conf.upload_album_title = set.Title;
                app_conf.photoset_id = set.PhotosetId;
            }

            app_conf.create_new_photo_set = false;
        }
        // Friends and family flags are read even when Public is chosen and the boxes are disabled,
        // so their last ticked state carries over.
        app_conf.is_public = is_public;
        app_conf.is_friends = checkBoxIsFriends.Checked;
        app_conf.is_family = checkBoxIsFamily.Checked;
        app_conf.upload_tags = textBoxTags.Text;
        return true;
    }

    /// <summary>
    /// Also bound to No set; Select set raises it indirectly by unchecking the others. Create set
    /// shows the name box; otherwise the list shows, disabled under No set and enabled under Select
    /// set. Select set is enabled only when photo sets exist.
    /// </summary>
    void radioButtonCreateSet_CheckedChanged(object sender, EventArgs e)
    {
        bool no_set = radioButtonNoSet.Checked;
        bool create_new = radioButtonCreateSet.Checked;

        bool has_photosets = (app_conf.photosets != null &&
                app_conf.photosets.PhotosetCollection != null &&
                app_conf.photosets.PhotosetCollection.Length > 0);

        comboBoxPhotoSets.Visible = !create_new;
        textBoxPhotoSets.Visible = create_new;

        comboBoxPhotoSets.Enabled = !no_set;
        textBoxPhotoSets.Enabled = create_new;
        radioButtonSelectSet.Enabled = has_photosets;
    }

    /// <summary>
    /// Bound only to Private, but it also fires when Private is unchecked, so choosing Public
    /// disables the two boxes again.
    /// </summary>
    void radioButtonPrivate_CheckedChanged(object sender, EventArgs e)
    {
        bool is_public = radioButtonPublic.Checked;

        checkBoxIsFriends.Enabled = !is_public;
        checkBoxIsFamily.Enabled = !is_public;
    }
}
