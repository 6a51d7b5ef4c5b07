/*
 * Holds the uploader's shared state: a FlickrNet client, the signed-in user, upload options and
 * the photo list. Construction creates the client with caching off, restores a saved user and
 * token from the current user's registry, and fills the default UI strings. Sign-in takes two
 * calls in order: GetAuthUrl obtains a frob and the URL to approve it, then GetAuthToken trades
 * that same frob for a token. The network methods catch every exception and report failure as an
 * empty string, false or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using FlickrNet;

public class AppConfig {
	// http://flickr.com/services/api/keys/
	const string API_KEY = "YOUR_FLICKR_API_KEY";
	const string API_SECRET = "YOUR_FLICKR_API_SECRET";
	public const int MAX_PHOTOSETS = 3;
	public const string DEFAULT_FONT = "Tahoma";
	public const string REG_ROOT = "Software\\Mobile Action\\GPS\\WebAlbumTools\\Flickr";

	public Flickr flickr = null;
	/// <summary>
	/// Set by GetAuthUrl and read by GetAuthToken, so it must stay unchanged between the two calls.
	/// </summary>
	public string flickr_frob = "";
	/// <summary>
	/// The raw registry value, kept only when both of its parts decrypted without error; otherwise
	/// it stays empty.
	/// </summary>
	public string reg_auth = "";
	public string username = "";
	/// <summary>
	/// Exit code returned by the entry point; stays 0 unless set, as the main window sets 1 on
	/// cancel.
	/// </summary>
	public int return_code = 0;

	public string input_file = "";
	public string output_file = "";
	public string upload_album_title = "";
	public bool create_new_photo_set = true;
	public string photoset_id = "";
	public bool is_public = true;
	public bool is_friends = false;
	public bool is_family = false;
	public string upload_tags = "";
	public int max_size = 0;

	public System.Collections.Generic.List<Photo> upload_photos = new System.Collections.Generic.List<Photo>();
	/// <summary>
	/// Cached result of GetPhotoSets; null until the first successful fetch.
	/// </summary>
	public Photosets photosets = null;

	public AppConfig() {
		flickr = new Flickr(API_KEY, API_SECRET);
		Flickr.CacheDisabled = true;
		ReadAuthRegistry();
		LoadDefaultStrings();
	}

	public string GetAuthUrl() {
		try {
			// The frob is kept in a field so that GetAuthToken can redeem it after the user
			// approves the request in a browser.
			flickr_frob = flickr.AuthGetFrob();
			return flickr.AuthCalcUrl(flickr_frob, AuthLevel.Write);
		} catch { }
		return "";
	}

	public string GetAuthToken() {
		try {
			var auth = flickr.AuthGetToken(flickr_frob);
			// The token is checked again to obtain the user record, whose username replaces any
			// name read from the registry.
			auth = flickr.AuthCheckToken(auth.Token);
			username = auth.User.Username;
			flickr.AuthToken = auth.Token;
			return flickr.AuthToken;
		} catch { }
		return "";
	}

	public bool CheckAuthToken() {
		try {
			var auth = flickr.AuthCheckToken(flickr.AuthToken);
			return auth.Token != "";
		} catch { }
		return false;
	}

	public Photosets GetPhotoSets() {
		// A fetched list is reused, while a failed fetch leaves the field null so the next call
		// tries again.
		if (photosets != null) return photosets;

		try {
			photosets = flickr.PhotosetsGetList();
			return photosets;
		} catch { }
		return null;
	}

	public void ReadAuthRegistry() {
		// Creating and then closing the key makes sure it exists, so the read-only open below
		// finds it.
		Registry.CurrentUser.CreateSubKey(REG_ROOT).Close();
		RegistryKey reg_root = Registry.CurrentUser.OpenSubKey(REG_ROOT);
		string reg_credentials = reg_root.GetValue("Auth") as string;
		reg_root.Close();
		if (reg_credentials == null) return;
		// The value holds two Base64 parts separated by whitespace: the encrypted username, then
		// the encrypted token, as WriteAuthRegistry stores them.
		string[] enc_credentials = Regex.Split(reg_credentials, @"\s+");
		if (enc_credentials.Length > 1 && enc_credentials[0] != "" && enc_credentials[1] != "") {
			// A part that is not valid Base64 or fails to decrypt throws, and the catch leaves the
			// token unset; the username is already replaced if only the token failed.
			try {
				username = Helper.Decrypt(enc_credentials[0], "GPS");
				string token = Helper.Decrypt(enc_credentials[1], "GPS");
				flickr.AuthToken = token;
				reg_auth = reg_credentials;
			} catch { }
		}
	}

	public bool WriteAuthRegistry() {
		Registry.CurrentUser.CreateSubKey(REG_ROOT).Close();
		RegistryKey reg_root = Registry.CurrentUser.OpenSubKey(REG_ROOT, true);
		if (reg_root == null) return false;
		try {
			// Both values use the same password that ReadAuthRegistry decrypts with, so changing
			// one side makes stored credentials unreadable.
			string enc_username = Helper.Encrypt(username, "GPS");
			string enc_token = Helper.Encrypt(flickr.AuthToken, "GPS");
			reg_root.SetValue("Auth", enc_username + " " + enc_token);
		} catch (Exception e) {
			Console.Error.WriteLine(e);
			return false;
		} finally {
			reg_root.Close();
		}
		return true;
	}

	public void RemoveAuthRegistry() {
		using (RegistryKey reg_root = Registry.CurrentUser.OpenSubKey(REG_ROOT, true)) {
			try {
				reg_root.DeleteValue("Auth");
			} catch { }
		}
	}

	/// <summary>
	/// Reads an INI-like list. Keys before the first [section] set the album title and maxsize, and
	/// each section names one photo with path and summary keys. Text after # is dropped and key
	/// names are trimmed and lowercased, so 'MaxSize = 1024' sets max_size to 1024. Keys under []
	/// stay at album level, and an unnamed section adds no photo. Unknown keys are ignored. A
	/// non-numeric maxsize throws, and any exception returns false.
	/// </summary>
	public bool LoadUploadList(string conf_file) {
		StreamReader reader = null;
		try {
			reader = new StreamReader(conf_file, System.Text.Encoding.UTF8);
			string line;
			Photo photo = new Photo();
			Regex patSection = new Regex(@"^\[([^\]]*)\]\s*$");
			Regex patKeyVal = new Regex(@"^\s*([^=]+)\s*=\s*(.*)\s*$");
			while ((line = reader.ReadLine()) != null) {
				line = Regex.Replace(line, @"#.*$", "");
				line = Regex.Replace(line, @"\s*$", "");
				Match m = patSection.Match(line);
				if (m.Success) {
					// Ends the previous section's photo before starting a new one; the last photo
					// is added after the loop.
					if (photo.title != "") upload_photos.Add(photo);
					photo = new Photo();
					photo.title = m.Groups[1].Value;
					continue;
				}
				m = patKeyVal.Match(line);
				if (!m.Success) continue;
				// The key group stops at the first '=' and may end with spaces before it, which
				// this strip removes.
				string key = Regex.Replace(m.Groups[1].Value, @"\s*$", "").ToLower();
				string val = m.Groups[2].Value;
				if (photo.title == "") {
					switch (key) {
					case "title":
						upload_album_title = val;
						break;
					case "maxsize":
						max_size = Convert.ToInt32(val);
						break;
					}
				} else {
					switch (key) {
					case "path":
						photo.path = val;
						break;
					case "summary":
						photo.summary = val;
						break;
					}
				}
			}
			if (photo.title != "") upload_photos.Add(photo);
			reader.Close();
		} catch (Exception e) {
			if (reader != null) reader.Close();
			Console.Error.WriteLine(e);
			return false;
		}
		return true;
	}

	/// <summary>
	/// English defaults written into L10N.Dict; entries holding {0} or {1} are format strings that
	/// callers fill in.
	/// </summary>
	void LoadDefaultStrings() {
		// Common strings
		L10N.Dict["APP_NAME"] = "Share Wizard";
		L10N.Dict["BUTTON_NEXT"] = "&Next";
		L10N.Dict["BUTTON_BACK"] = "&Back";
		L10N.Dict["BUTTON_CANCEL"] = "&Cancel";
		L10N.Dict["BUTTON_FINISH"] = "&Finish";
		L10N.Dict["BUTTON_AUTHORIZE"] = "Authorize";
		L10N.Dict["BUTTON_CONTINUE"] = "Continue";
		L10N.Dict["ASK_CANCEL"] = "Cancel uploading photos?";

		// Login Page
		L10N.Dict["LOGIN_TITLE"] = "Login";
		L10N.Dict["LOGIN_CAUTION"] = "This program is only for uploading photos. It will not collect your username and password.";
		L10N.Dict["LOGIN_USERNAME_LABEL"] = "Username:";
		L10N.Dict["LOGIN_INFO_CONNECT"] = "Click 'Next' button to connect to Flickr service.";
		L10N.Dict["LOGIN_INFO_AUTH"] = "{0} Requires your authorization before it can upload photos to Flickr.";
		L10N.Dict["LOGIN_BUTTON_SWITCH"] = "Switch User";

		// Settings Page
		L10N.Dict["SETTING_TITLE"] = "Upload Settings";
		L10N.Dict["SETTING_TAGS"] = "Tags";
		L10N.Dict["SETTING_TAGS_DESC"] = "Separate each tag with a space: john trip biking.\nJoin words together using double quotes \"John's trip\".";
		L10N.Dict["SETTING_PHOTO_SETS"] = "Photo Sets";
		L10N.Dict["SETTING_DONT_ADD_SET"] = "Don't Add to a Set";
		L10N.Dict["SETTING_CREATE_SET"] = "Create a set\n(Leave blank if not adding to a set)";
		L10N.Dict["SETTING_SELECT_SET"] = "Add photos to an existing set";
		L10N.Dict["SETTING_PRIVACY"] = "Privacy";
		L10N.Dict["SETTING_PRIVATE"] = "Private";
		L10N.Dict["SETTING_PUBLIC"] = "Public";
		L10N.Dict["SETTING_FRIENDS_CAN_SEE"] = "Friends can see";
		L10N.Dict["SETTING_FAMILY_CAN_SEE"] = "Family can see";
		L10N.Dict["SETTING_RESIZE_INFO"] = "Photos larger than {0} x {1} pixels will be resized before uploading.";

		// Upload Page
		L10N.Dict["UPLOAD_TITLE"] = "Uploading photos";
		L10N.Dict["UPLOAD_STATUS"] = "{0} of {1} uploading";

		// Finish Page
		L10N.Dict["FINISH_TITLE"] = "Upload Completed";
		L10N.Dict["FINISH_TITLE_FAILED"] = "Upload Failed";
		L10N.Dict["FINISH_STATUS_FAILED"] = "Failed to upload photos.";
		L10N.Dict["FINISH_STATUS_OK"] = "{0} {1} uploaded.";
		L10N.Dict["FINISH_ALBUM_DESC"] = "Album: {0}";

		// Auth Dialog
		L10N.Dict["AUTH_TITLE"] = "{0} Authorization";
		L10N.Dict["AUTH_REQUEST"] = "{0} Authorization requires your authorization before it can upload photos to Flickr.";
		L10N.Dict["AUTH_CONTINUE"] = "Return to this window after you have finished the authorization process on Flickr.com.";

		L10N.Dict["WORD_PHOTO"] = "photo";
		L10N.Dict["WORD_PHOTOS"] = "photos";

		// Main Window
		L10N.Dict["ERROR_EXEC"] = "Failed to execute {0}";
		L10N.Dict["ERROR_ARGUMENTS"] = "Invalid arguments";
	}

	/// <summary>
	/// One entry of the upload list; LoadUploadList sets only title, path and summary.
	/// </summary>
	public class Photo {
		public string title = "";
		public string path = "";
		public string summary = "";
		public string photo_id = "";
		public int width = 0;
		public int height = 0;
		public uint size = 0;
		public string url = "";
		public string download_url = "";
		public string thumb_url = "";
	}
}
