/*
 * Static helpers for the executable's location, image scaling and password-based string
 * encryption. The string Encrypt and Decrypt convert UTF-16 text to bytes and back through Base64,
 * deriving key and IV from a password with a fixed salt. ResizeBitmap scales an image to fit a
 * bounding box through GetShrinkToFitSize and keeps its metadata properties.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text;
using System.Security.Cryptography;

public class Helper {
	static TextWriter log = Console.Error;
	public static TextWriter Log { get { return log; } set { log = value; } }

	public static string GetExePath() {
		return Assembly.GetExecutingAssembly().Location;
	}

	public static string GetExeDir() {
		return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
	}

	public static string GetExeName() {
		return Path.GetFileName(Assembly.GetExecutingAssembly().Location);
	}

	/// <summary>
	/// Fits src inside box keeping its aspect ratio and never enlarges. For a 4000x3000 image and a
	/// 1024x1024 box, dw is 3.90625 and dh is 2.9296875; dw is larger, so dh becomes 0.75 and the
	/// result is 1024x768. A zero-width or zero-height box yields 0x0.
	/// </summary>
	public static Size GetShrinkToFitSize(Size src, Size box) {
		if (box.Width == 0 || box.Height == 0) return new Size(0, 0);
		double dw = (double)src.Width / (double)box.Width;
		double dh = (double)src.Height / (double)box.Height;
		if (dw <= 1.0 && dh <= 1.0) {
			return new Size(src.Width, src.Height);
		} else if (dw > dh) {
			dh *= (1.0 / dw);
			dw = 1.0;
		} else if (dh > dw) {
			dw *= (1.0 / dh);
			dh = 1.0;
		} else {
			// Equal ratios above 1 mean the box itself is the result.
			dw = dh = 1.0;
		}
		return new Size((int)Math.Round(box.Width * dw), (int)Math.Round(box.Height * dh));
	}

	public static byte[] Encrypt(byte[] clear_data, byte[] key, byte[] iv) {
		MemoryStream ms = new MemoryStream();
		Rijndael alg = Rijndael.Create();
		alg.Key = key;
		alg.IV = iv;
		CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
		cs.Write(clear_data, 0, clear_data.Length);
		// Closing the CryptoStream writes the final padded block, so it must happen before the
		// buffer is read.
		cs.Close();
		return ms.ToArray();
	}

	public static string Encrypt(string clear_text, string password) {
		byte[] clear_bytes = System.Text.Encoding.Unicode.GetBytes(clear_text);
		PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c });
		// The 32-byte key and 16-byte IV are taken in turn from one derivation, so Decrypt must
		// request them in the same order and sizes.
		byte[] encrypted_text = Encrypt(clear_bytes, pdb.GetBytes(32), pdb.GetBytes(16));
		return (encrypted_text == null ? "" : Convert.ToBase64String(encrypted_text));
	}

	public static byte[] Decrypt(byte[] cipher_data, byte[] key, byte[] iv) {
		MemoryStream ms = new MemoryStream();
		Rijndael alg = Rijndael.Create();
		alg.Key = key;
		alg.IV = iv;
		CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
		cs.Write(cipher_data, 0, cipher_data.Length);
		cs.Close();
		return ms.ToArray();
	}

	public static string Decrypt(string cipher_text, string password) {
		byte[] cipher_bytes = Convert.FromBase64String(cipher_text);
		PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c });
		byte[] decrypted_text = Decrypt(cipher_bytes, pdb.GetBytes(32), pdb.GetBytes(16));
		return Encoding.Unicode.GetString(decrypted_text);
	}

	public static bool WriteTextFile(string filepath, string text) {
		try {
			StreamWriter sw = new StreamWriter(filepath);
			sw.Write(text);
			sw.Close();
			return true;
		} catch { }
		return false;
	}

	public static bool ResizeBitmap(string orig_file, string new_file, Size bounds) {
		try {
			using (Bitmap bitmap = new Bitmap(orig_file))
			using (Bitmap new_bitmap = ResizeBitmap(bitmap, bounds)) {
				if (new_bitmap == null) return false;
				// Saved in the source's own format; any failure, including an unreadable file,
				// returns false.
				new_bitmap.Save(new_file, bitmap.RawFormat);
			}
		} catch {
			return false;
		}
		return true;
	}

	public static Bitmap ResizeBitmap(Bitmap bitmap, Size bounds) {
		try {
			Size orig_size = bitmap.Size;
			Size new_size = GetShrinkToFitSize(bitmap.Size, bounds);
			// Graphics cannot draw on an indexed bitmap, so a palette image is drawn into 32 bits.
			PixelFormat format = (bitmap.PixelFormat & PixelFormat.Indexed) != 0 ? PixelFormat.Format32bppArgb : bitmap.PixelFormat;
			Bitmap new_bitmap = new Bitmap(new_size.Width, new_size.Height, format);
			new_bitmap.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
			Graphics g = Graphics.FromImage(new_bitmap);
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.DrawImage(bitmap, new Rectangle(Point.Empty, new_size), new Rectangle(Point.Empty, orig_size), GraphicsUnit.Pixel);
			g.Dispose();
			// Copies every metadata property of the source, such as EXIF tags, onto the scaled
			// bitmap.
			for (int i = 0; i < bitmap.PropertyIdList.Length; i++) {
				PropertyItem prop = bitmap.GetPropertyItem(bitmap.PropertyIdList[i]);
				new_bitmap.SetPropertyItem(prop);
			}
			return new_bitmap;
		} catch { }
		return null;
	}
}
