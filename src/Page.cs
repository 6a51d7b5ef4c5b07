/*
 * Base panel for wizard pages. It draws a fixed-height caption and, for pages that ask for one, a
 * sidebar image. It offers virtual hooks for the caller (the Can and Click methods, entering and
 * leaving a page, pausing and resuming) and an Updated event so listeners can react to changes.
 * Subclasses declare their buttons through a bit mask. AppConfig, PreviousPage and NextPage hold
 * state shared with the caller. Layout helpers measure Page containers by PageSize rather than
 * ClientSize.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.CompilerServices;

class Page : Panel
{
	protected const uint BUTTON_BACK = 1;
	protected const uint BUTTON_NEXT = 2;
	protected const uint BUTTON_CANCEL = 4;
	protected const uint BUTTON_FINISH = 8;

	protected const int CAPTION_HEIGHT = 56;
	protected Label labelCaption;
	
	protected Label labelSidebar;
	protected const string TITLEBAR_IMAGE = "titlebar.jpg";
	protected const string SIDEBAR_IMAGE = "sidebar.jpg";
	protected const int SIDEBAR_IMAGE_WIDTH = 160;
	protected const int SIDEBAR_IMAGE_HEIGHT = 300;
	
	/// <summary>
	/// Stays 0x0 until PageSize is set. ResizeFitHorz and ResizeFitRight measure Page containers by
	/// this value.
	/// </summary>
	protected Size page_size = new Size(0, 0);
	
	protected AppConfig app_conf = null;

	protected Page page_prev = null;
	protected Page page_next = null;
	
	public Page()
	{
		InitializeComponent();
	}
	
	public string Caption
	{
		get { return (labelCaption != null) ? labelCaption.Text : ""; }
		set { if (labelCaption != null) labelCaption.Text = value; }
	}

	public AppConfig AppConfig { get { return app_conf; } set { app_conf = value; } }

	public Page PreviousPage { get { return page_prev; } set { page_prev = value; } }
	public Page NextPage { get { return page_next; } set { page_next = value; } }

	public virtual bool Failed
	{
		get { return false; }
		set	{}
	}

	protected virtual bool HasSidebar() { return false; }

	/// <summary>
	/// The mask combines BUTTON_* flags. For example, BUTTON_NEXT|BUTTON_CANCEL is 6, which makes
	/// HasNextButton and HasCancelButton true.
	/// </summary>
	protected uint _button_mask = BUTTON_NEXT | BUTTON_CANCEL;
	public bool HasBackButton { get { return (_button_mask & BUTTON_BACK) != 0; } }
	public bool HasNextButton { get { return (_button_mask & BUTTON_NEXT) != 0; } }
	public bool HasCancelButton { get { return (_button_mask & BUTTON_CANCEL) != 0; } }
	public bool HasFinishButton { get { return (_button_mask & BUTTON_FINISH) != 0; } }
	
	public enum Action
	{
		None, GoBack, GoNext, Cancel, Finish, Close
	}
	public delegate void PageEventHandler(object sender, Action action);
	
	private PageEventHandler updated_handler = null;
	public event PageEventHandler Updated
	{
		// Synchronized accessors lock the instance while a handler is added or removed.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { updated_handler += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { updated_handler -= value; }
	}

	/// <summary>
	/// Runs from the base constructor, so HasSidebar already uses the subclass override. A sidebar
	/// page gets the sidebar image and no titlebar image. A missing or unreadable image file leaves
	/// the background empty.
	/// </summary>
	private void InitializeComponent()
	{
		TabStop = false;

		labelCaption = new Label();
		labelSidebar = new Label();

		labelCaption.Dock = DockStyle.Top;
		labelCaption.Font = new Font("Tahoma", 10F, FontStyle.Bold, GraphicsUnit.Point);
		labelCaption.Name = "labelCaption";
		labelCaption.Size = new Size(labelCaption.Size.Width, CAPTION_HEIGHT);
		labelCaption.TextAlign = ContentAlignment.MiddleLeft;
		labelCaption.Padding = new Padding(4);
		
		if (!HasSidebar())
		{
			try
			{
				string path = Helper.GetExeDir() + "\\" + TITLEBAR_IMAGE;
				labelCaption.BackgroundImage = new Bitmap(path);
				labelCaption.BackgroundImageLayout = ImageLayout.Stretch;
			}
			catch	{ labelCaption.BackgroundImage = null; }
		}

		labelSidebar.Dock = DockStyle.Left;
		labelSidebar.Name = "labelSidebar";
		labelSidebar.Size = new Size(SIDEBAR_IMAGE_WIDTH, SIDEBAR_IMAGE_HEIGHT);
		if (HasSidebar())
		{
			try
			{
				string path = Helper.GetExeDir() + "\\" + SIDEBAR_IMAGE;
				labelSidebar.BackgroundImage = new Bitmap(path);
				labelSidebar.BackgroundImageLayout = ImageLayout.Stretch;
			}
			catch	{ labelSidebar.BackgroundImage = null; }
		}

		Controls.Add(labelCaption);
		if (HasSidebar()) Controls.Add(labelSidebar);

		Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point);
		
		Caption = "";
	}
	
	public virtual bool CanBack() { return false; }
	public virtual bool CanNext() { return false; }
	public virtual bool CanCancel() { return true; }
	public virtual bool CanFinish() { return false; }
	public virtual void UpdateData() {}
	protected virtual void ValidateState() {}
	
	public virtual void OnEnterPage() {}
	public virtual void OnLeavePage() {}
	
	public virtual void Pause() {}
	public virtual void Resume() {}
	
	protected void NotifyUpdated() { NotifyUpdated(Action.None); }
	/// <summary>
	/// Does nothing when no handler is attached.
	/// </summary>
	protected void NotifyUpdated(Action a) { if (updated_handler != null) updated_handler(this, a); }

	/// <summary>
	/// The result tells the caller whether the action went through. LoginPage returns false to stay
	/// on its page.
	/// </summary>
	public virtual bool ClickBack() { return true; }
	public virtual bool ClickNext() { return true; }
	public virtual bool ClickCancel() { return true; }
	public virtual bool ClickFinish() { return true; }
	
	public Size PageSize
	{
		get { return page_size; }
		// Setting this also resizes the panel, which runs OnResize when the size changes.
		set { page_size = value; Size = page_size; }
	}
	
	protected override void OnResize(EventArgs args)
	{
		labelCaption.Location = new Point(0, 0);
		// The caption spans the full PageSize width with no padding, and its height is reset to
		// CAPTION_HEIGHT.
		ResizeFitHorz(labelCaption, this, 0);
		labelCaption.Size = new Size(labelCaption.Size.Width, CAPTION_HEIGHT);
	}
	
	public static void ResizeFitHorz(Control control, Control container)
	{
		// Uses the control's current X as the padding on both sides. For example, X=8 on a
		// 400-wide page gives a width of 384.
		ResizeFitHorz(control, container, control.Location.X);
	}
	public static void ResizeFitHorz(Control control, Control container, int padding)
	{
		Page p = container as Page;
		if (p != null) control.Size = new Size(p.PageSize.Width - padding*2, control.Size.Height);
		else control.Size = new Size(container.ClientSize.Width - padding*2, control.Size.Height);
	}
	public static void ResizeFitRight(Control control, Control container, int padding)
	{
		Page p = container as Page;
		// Stretches to padding pixels from the right edge. For example, X=168, padding 8 and a
		// page width of 500 give a width of 324.
		if (p != null) control.Size = new Size(p.PageSize.Width - control.Location.X - padding, control.Size.Height);
		else control.Size = new Size(container.ClientSize.Width - control.Location.X - padding, control.Size.Height);
	}
}
