/*
 * Entry point: strips an optional leading '-l <locale>' pair, builds the shared AppConfig, loads
 * localized strings from Strings.ini beside the executable, then runs the wizard. Returns -1 on
 * bad arguments, an unreadable or empty upload list, or any exception, and AppConfig.return_code
 * otherwise.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using FlickrNet;

class FlickrUploader
{
	static AppConfig app_conf = null;
	public static AppConfig AppConfig { get { return app_conf; } }

	public static int Main(string[] args)
	{
		string[] arguments = null;
		string locale = null;
		// For example '-l de in.txt out.txt' gives locale 'de' and leaves two arguments.
		if (args.Length > 1 && args[0] == "-l") {
			locale = args[1];
			arguments = new string[args.Length - 2];
			Array.Copy(args, 2, arguments, 0, arguments.Length);
		} else {
			arguments = new string[args.Length];
			Array.Copy(args, 0, arguments, 0, arguments.Length);
		}
		try {
			app_conf = new AppConfig();
			L10N.Load(Helper.GetExeDir() + "\\Strings.ini", locale);
			return MainProc(arguments);
		} catch (Exception e) {
			string message = string.Format(L10N.Get("ERROR_EXEC"), L10N.Get("APP_NAME"));
			MessageBox.Show(message, L10N.Get("APP_NAME"));
			Console.Error.WriteLine(e);
		}
		return -1;
	}

	public static int MainProc(string[] args)
	{
		if (args.Length != 2) {
			MessageBox.Show(L10N.Get("ERROR_ARGUMENTS"), L10N.Get("APP_NAME"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			Console.Error.WriteLine("Usage: {0} <input-file> <output-file>", Helper.GetExeName());
			return -1;
		}
		AppConfig.input_file = args[0];
		AppConfig.output_file = args[1];

		if (!AppConfig.LoadUploadList(args[0]) || AppConfig.upload_photos.Count == 0) {
			MessageBox.Show(L10N.Get("ERROR_ARGUMENTS"), L10N.Get("APP_NAME"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			return -1;
		}

		// An invalid token or a missing name clears both, so the wizard starts signed out.
		if (!AppConfig.CheckAuthToken() || AppConfig.username == "") {
			AppConfig.username = "";
			AppConfig.flickr.AuthToken = "";
		}

		Application.Run(new MainForm());

		return AppConfig.return_code;
	}
}
