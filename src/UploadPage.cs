/*
 * Uploads the chosen photos on a background worker that starts when the page is entered, then
 * writes a results file. For each photo the worker waits while paused, stops on a pending cancel,
 * and shows the photo's name and a preview through Invoke. It then uploads the photo or a resized
 * copy, adds it to a photo set, sets its permissions and reads back its sizes. Progress counts
 * finished photos, and in_progress holds Next back while the worker runs. The completion handler
 * passes the outcome to the next page and to the return code.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using FlickrNet;
using Size = System.Drawing.Size;

internal class UploadPage : Page
{
    PictureBox pictureBoxThumb;
    ProgressBar progressBarUpload;
    Label labelAlbum;
    Label labelName;
    Label labelStatus;

    BackgroundWorker backgroundWorker;

    /// <summary>
    /// Polled by the worker every 100 ms before each photo, so a cancel is not noticed while
    /// paused.
    /// </summary>
    bool paused = false;
    /// <summary>
    /// Starts true and is cleared only after the results file is written, so cancelling, an upload
    /// exception or a results file that cannot be written leaves Failed set.
    /// </summary>
    bool upload_failed = true;
    bool in_progress = false;

    public UploadPage()
    {
        _button_mask =
            BUTTON_CANCEL |
            BUTTON_NEXT;

        InitializeComponent();
        ValidateState();
    }

    override public bool Failed
    {
        get
        {
            return upload_failed;
        }
    }

    /// <summary>
    /// Places the preview and stacks the labels around the progress bar. The bar is centred on the
    /// 144-high preview plus 4, at Y 88+(144-22)/2+4 = 153. The album and name labels sit 48 and 24
    /// above it, and the status label 8 below.
    /// </summary>
    void InitializeComponent()
    {
        this.SuspendLayout();

        this.Caption = L10N.Get("UPLOAD_TITLE");

        pictureBoxThumb = new PictureBox();
        progressBarUpload = new ProgressBar();
        labelAlbum = new Label();
        labelName = new Label();
        labelStatus = new Label();

        this.Controls.Add(progressBarUpload);
        this.Controls.Add(pictureBoxThumb);
        this.Controls.Add(labelAlbum);
        this.Controls.Add(labelName);
        this.Controls.Add(labelStatus);

        int y = 64;

        pictureBoxThumb.Location = new Point(8, y + 24);
        pictureBoxThumb.Name = "pictureBoxThumb";
        pictureBoxThumb.Size = new System.Drawing.Size(144, 144);
        pictureBoxThumb.BackColor = SystemColors.Control;
        pictureBoxThumb.TabStop = false;
        pictureBoxThumb.SizeMode = PictureBoxSizeMode.Zoom;

        progressBarUpload.Size = new System.Drawing.Size(298, 22);
        progressBarUpload.Location = new System.Drawing.Point(
            pictureBoxThumb.Location.X + pictureBoxThumb.Size.Width + 8,
            pictureBoxThumb.Location.Y + (pictureBoxThumb.Size.Height - progressBarUpload.Size.Height) / 2 + 4);
        progressBarUpload.Name = "progressBarUpload";
        progressBarUpload.Style = ProgressBarStyle.Continuous;
        progressBarUpload.TabStop = false;
        progressBarUpload.Step = 1;
        progressBarUpload.Value = 0;
        progressBarUpload.Maximum = 100;
        progressBarUpload.Minimum = 0;

        labelAlbum.Size = new System.Drawing.Size(200, 16);
        labelAlbum.Location = new System.Drawing.Point(
               progressBarUpload.Location.X,
               progressBarUpload.Location.Y - 48);
        labelAlbum.Name = "labelAlbum";
        labelAlbum.Text = "";
        labelAlbum.TextAlign = ContentAlignment.MiddleLeft;
        labelAlbum.Font = new Font("Tahoma", 11f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
        labelAlbum.ForeColor = Color.DarkBlue;

        labelName.Size = new System.Drawing.Size(200, 16);
        labelName.Location = new System.Drawing.Point(
            progressBarUpload.Location.X + 2,
            progressBarUpload.Location.Y - 24);
        labelName.Name = "labelName";
        labelName.Text = "";
        labelName.TextAlign = ContentAlignment.MiddleLeft;
        labelName.Font = new Font("Tahoma", 9f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);

        labelStatus.Location = new System.Drawing.Point(
            progressBarUpload.Location.X + 2,
            progressBarUpload.Location.Y + progressBarUpload.Height + 8);
        labelStatus.Name = "labelStatus";
        labelStatus.Size = new System.Drawing.Size(200, 16);
        labelStatus.Text = "";
        labelStatus.Font = new Font("Tahoma", this.Font.Size, this.Font.Style, this.Font.Unit); // override the default font
        labelStatus.TextAlign = ContentAlignment.MiddleLeft;

        backgroundWorker = new BackgroundWorker();

        backgroundWorker.WorkerReportsProgress = true;
        backgroundWorker.WorkerSupportsCancellation = true;
        backgroundWorker.DoWork += new DoWorkEventHandler(this.backgroundWorker_DoWork);
        backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
        backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);

        ((System.ComponentModel.ISupportInitialize)(this.pictureBoxThumb)).BeginInit();
        this.ResumeLayout(false);
    }

    override protected void ValidateState()
    {
        base.ValidateState();

        this.NotifyUpdated();
    }

    public override void OnEnterPage()
    {
        // The bar's range is the photo count, not 100, so each ReportProgress value is a count of
        // finished photos.
        progressBarUpload.Maximum = app_conf.upload_photos.Count;
        progressBarUpload.Minimum = 0;
        progressBarUpload.Value = 0;
        labelAlbum.Text = app_conf.upload_album_title;

        // RunWorkerAsync throws if the worker is still busy.
        backgroundWorker.RunWorkerAsync();
    }

    override protected void OnResize(EventArgs args)
    {
        base.OnResize(args);

        ResizeFitRight(progressBarUpload, this, 8);
        ResizeFitRight(labelStatus, this, 8);
        ResizeFitRight(labelName, this, 8);
    }

    public override bool CanNext()
    {
        return !in_progress;
    }

    public override bool ClickCancel()
    {
        // CancelAsync only raises CancellationPending and this returns true at once; the photo in
        // hand still finishes before the worker stops.
        backgroundWorker.CancelAsync();

        return true;
    }

    public override void Pause()
    {
        paused = true;
    }

    public override void Resume()
    {
        paused = false;
    }

    // This event handler is where the time-consuming work is done.
    private void backgroundWorker_DoWork(
        object sender, DoWorkEventArgs e)
    {

        in_progress = true;
        // Invoke runs NotifyUpdated on the UI thread so the Next button reflects in_progress.
        this.Invoke((MethodInvoker)this.NotifyUpdated);

        Flickr flickr = this.AppConfig.flickr;

        bool first_created = false;

        // When a new set was requested, the first photo that uploads is used to create it.
        if (app_conf.create_new_photo_set)
        {
            // ensure the first file creates
            first_created = true;
        }

        Pen pen = new Pen(Color.FromArgb(64, 64, 64), 2);

        for (int i = 0; i < app_conf.upload_photos.Count; i++)
        {
            while (paused) Thread.Sleep(100);

            if (backgroundWorker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            // 写进度条
            AppConfig.Photo photo = app_conf.upload_photos[i];

            // Controls are changed on the thread that owns them, not on this worker thread.
            this.Invoke((MethodInvoker)delegate
            {
                labelStatus.Text = String.Format(L10N.Get("UPLOAD_STATUS"),
                    i + 1, app_conf.upload_photos.Count);
                labelName.Text = photo.title;
            });

            // 显示预览
            Bitmap bitmap = new Bitmap(photo.path);
            Size pbs = pictureBoxThumb.ClientSize;
            Size shrinkToFitSize = Helper.GetShrinkToFitSize(bitmap.Size, pbs);
            Size resizedSize = bitmap.Size;
            
            // resizedSize differs from the original only when a positive max_size makes Helper
            // shrink it; only then is a resized copy written and uploaded.
            if (app_conf.max_size > 0)
            {
                resizedSize = Helper.GetShrinkToFitSize(bitmap.Size, 
                   new Size(this.AppConfig.max_size, this.AppConfig.max_size));
            }
            
            Image img = bitmap.GetThumbnailImage(shrinkToFitSize.Width, shrinkToFitSize.Height, null, IntPtr.Zero);

            Graphics g = Graphics.FromImage(img);
            g.DrawRectangle(pen, 1, 1, shrinkToFitSize.Width - 2, shrinkToFitSize.Height - 2);
            g.Dispose();

            this.Invoke((MethodInvoker)delegate
            {
                pictureBoxThumb.Image = img;
                pictureBoxThumb.Refresh();
            });

            // upload

            string tempPath = null;
            try
            {
                string uploadPath = photo.path;

                if (resizedSize != bitmap.Size)
                {
                    // GetTempFileName creates an empty file, which is deleted so ResizeBitmap
                    // writes to a free path. If resizing fails, the original file is uploaded.
                    tempPath = Path.GetTempFileName();

                    File.Delete(tempPath);

                    Size maxSize = new Size(this.AppConfig.max_size, this.AppConfig.max_size);
                    
                    if (Helper.ResizeBitmap(uploadPath, tempPath, maxSize))
                    {
                        uploadPath = tempPath;
                    }
                }

                photo.photo_id = flickr.UploadPicture(uploadPath, photo.title, photo.summary,
                    this.AppConfig.upload_tags);

                 // Deleting the temporary file is tried up to ten times, one second apart; with no
                 // temporary file the loop ends at once.
                 for (int c = 0; c < 10; c++)
                {
                    try
                    {
                        if (tempPath != null)
                        {
                            File.Delete(tempPath);
                        }

                        break;
                    }
                    catch
                    {
                    }

                    Thread.Sleep(1000); // 1 sec
                }
            }
             
            catch (Exception exc)
            {
                // An upload failure ends the whole run: later photos are skipped, no results file
                // is written and upload_failed stays true. The finally block still disposes the
                // bitmap.
                Console.Error.WriteLine(exc);
                if (tempPath != null) File.Delete(tempPath);

                return;
            }
            finally
            {
                bitmap.Dispose();
            }

            // add to Album
            try
            {
                if (first_created)
                {
                    // Cleared before the create call, so a failed create is not retried for later
                    // photos, which then go into no set.
                    first_created = false;
                    // 新建相册

                    FlickrNet.Photoset set = flickr.PhotosetsCreate(
                        this.AppConfig.upload_album_title, photo.photo_id);
                    if (set != null)
                    {
                        this.AppConfig.photoset_id = set.PhotosetId;
                    }
                }
            }
            catch
            {
            }

            try
            {
                // Set membership, permissions and the size lookup each swallow their own
                // exceptions, so a failure there leaves the photo uploaded without that step.
                if (this.AppConfig.photoset_id != "")
                {
                    flickr.PhotosetsAddPhoto(this.AppConfig.photoset_id, photo.photo_id);
                }
            }
            catch
            {
            }

            try
            {
                flickr.PhotosSetPerms(
                    photo.photo_id,
                    this.AppConfig.is_public,
                    this.AppConfig.is_friends,
                    this.AppConfig.is_family,
                    PermissionComment.Nobody,
                    PermissionAddMeta.Owner
                    );
            }
            catch
            {
            }

            try
            {
                // Width, height and both URLs come from the widest size listed. The thumbnail URL
                // is the size labelled Small, or the widest size's source if none has that label.
                photo.width = photo.height = 0;
                photo.thumb_url = "";
                photo.size = 0;

                Sizes sizes = flickr.PhotosGetSizes(photo.photo_id);
                foreach (FlickrNet.Size psize in sizes.SizeCollection)
                {
                    if (psize.Width > photo.width)
                    {
                        photo.width = psize.Width;
                        photo.height = psize.Height;
                        photo.download_url = psize.Source;
                        photo.url = psize.Url;
                    }
                    if (psize.Label == "Small")
                    {
                        photo.thumb_url = psize.Source;
                    }
                }

                if (photo.thumb_url == "")
                {
                    photo.thumb_url = photo.download_url;
                }
            }
            catch
            {
            }

            //  notify progress
            backgroundWorker.ReportProgress(i + 1);
        }

        // save results

        StreamWriter sw = new StreamWriter(
            app_conf.output_file,
            false /* overwrite */,
            Encoding.UTF8);

        sw.WriteLine("[]");
        sw.WriteLine("Title = " + app_conf.upload_album_title);
        sw.WriteLine();

        foreach (AppConfig.Photo photo in app_conf.upload_photos)
        {
            sw.WriteLine("[{0}]", photo.title);
            sw.WriteLine("Path = " + photo.path);
            sw.WriteLine("Size = " + photo.size);
            sw.WriteLine("Width = " + photo.width);
            sw.WriteLine("Height = " + photo.height);
            sw.WriteLine("ID = " + photo.photo_id);
            sw.WriteLine("URL = " + photo.url);
            sw.WriteLine("Download URL = " + photo.download_url);
            sw.WriteLine("Thumbnail URL = " + photo.thumb_url);
            sw.WriteLine();
        }

        sw.Close();
        upload_failed = false;
        Thread.Sleep(500);
    }

    void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        // Runs on the UI thread, and the value is the finished-photo count passed to
        // ReportProgress.
        this.progressBarUpload.Value = e.ProgressPercentage;
    }

    void backgroundWorker_RunWorkerCompleted(
        object sender, RunWorkerCompletedEventArgs e)
    {
        in_progress = false;
        // Runs after success, cancel or an exception from DoWork alike, and always requests
        // GoNext. A failure is reported through the next page's Failed flag and return code 1.
        NotifyUpdated(Page.Action.GoNext);

        if (page_next != null)
        {
            if (upload_failed)
            {
                page_next.Failed = true;
            }
            page_next.UpdateData();
        }
        if (upload_failed)
        {
            app_conf.return_code = 1;
        }
    }


}
