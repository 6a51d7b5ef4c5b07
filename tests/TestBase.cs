using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Windows Forms, L10N's table and the registry are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own folder, which is also the stand-in service's state folder.
/// </summary>
public abstract class TestBase
{
	protected readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "fu-test-" + Guid.NewGuid().ToString("N"))).FullName;

	protected TestBase()
	{
		Environment.SetEnvironmentVariable("FLICKRNET_STUB_DIR", Path.Combine(Dir, "service"));
		Environment.SetEnvironmentVariable("FLICKRNET_STUB_USER", "alice");
	}

	protected string WriteFile(string name, string text)
	{
		string path = Path.Combine(Dir, name);
		File.WriteAllText(path, text);
		return path;
	}

	protected string WritePhoto(string name, int width, int height, ImageFormat format)
	{
		string path = Path.Combine(Dir, name);
		using (Bitmap bitmap = new Bitmap(width, height)) bitmap.Save(path, format);
		if (format.Equals(ImageFormat.Jpeg))
		{
			// A camera's JPEG says its density, which Mono's encoder leaves out and its resize
			// needs: 72 dpi into the JFIF header.
			byte[] data = File.ReadAllBytes(path);
			data[13] = 1;
			data[15] = data[17] = 72;
			File.WriteAllBytes(path, data);
		}
		return path;
	}

	internal static AppConfig SignedIn()
	{
		AppConfig conf = new AppConfig();
		conf.GetAuthUrl();
		Assert.NotEqual("", conf.GetAuthToken());
		return conf;
	}

	internal static T Find<T>(Control page, string name) where T : Control
	{
		return (T)page.Controls.Find(name, true).Single();
	}

	/// <summary>
	/// Runs code that shows modal boxes on this thread, answering each box with the next answer
	/// (Cancel once they run out, so that nothing waits), while another timer closes an open main
	/// window, so that its cancel question is asked. A timer does not tick again while its own tick
	/// still runs, hence two.
	/// </summary>
	protected static int RunAnswering(Func<int> run, params DialogResult[] answers)
	{
		Queue<DialogResult> queue = new Queue<DialogResult>(answers);
		using (System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 200 })
		using (System.Windows.Forms.Timer close = new System.Windows.Forms.Timer { Interval = 200 })
		{
			answer.Tick += delegate {
				foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
					f.DialogResult = queue.Count > 0 ? queue.Dequeue() : DialogResult.Cancel;
			};
			close.Tick += delegate {
				foreach (Form f in Application.OpenForms.OfType<MainForm>().ToArray()) f.Close();
			};
			answer.Start();
			close.Start();
			int result = run();
			Assert.Empty(queue);
			return result;
		}
	}

	/// <summary>
	/// Pumps this thread's messages, as the wizard's window would, until done is true.
	/// </summary>
	protected static void Pump(Func<bool> done)
	{
		DateTime end = DateTime.Now.AddSeconds(60);
		while (!done())
		{
			Assert.True(DateTime.Now < end, "timed out");
			Application.DoEvents();
			Thread.Sleep(20);
		}
	}
}
