/*
 * Keeps localized strings in a static table with upper-cased keys, filled by Load from an
 * INI-style file. Only the DEFAULT section and the chosen language's section are kept, and pages
 * read the text through Get.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Globalization;

public class L10N
{
	private static Dictionary<String, String> dict = new Dictionary<String, String>();

	public static String Get(String name)
	{
		// Keys are upper-cased both when stored and when looked up, so "login_title" matches
		// "LOGIN_TITLE". A missing key or a null name returns an empty string.
		try	{ return dict[name.ToUpper()]; }
		catch (Exception) { return ""; }
	}
	public static String Set(String name, String value)
	{
		try { dict[name.ToUpper()] = value; return value; }
		catch (Exception) { return ""; }
	}
	public static Dictionary<String, String> Dict { get { return dict; } }
	
	public static bool Load(String filename)
	{
		return Load(filename, null);
	}
	public static bool Load(String filename, String lang)
	{
		// Without a language, the UI culture's three-letter Windows name (for example ENU) picks
		// the section.
		if (lang == null || lang == "") lang = CultureInfo.CurrentUICulture.ThreeLetterWindowsLanguageName;
		lang = lang.ToUpper();
		
		try
		{
			StreamReader rdr = new StreamReader(filename);
			Regex sect_re = new Regex(@"^\[([^\]]*)\]\s*$");
			Regex kv_re = new Regex(@"^\s*([^=]+)\s*=\s*(.*)\s*$");
			
			String line;
			bool active = false;
			while ((line = rdr.ReadLine()) != null)
			{
				// Everything after # is cut first, so a value cannot contain #.
				line = Regex.Replace(line, @"#.*$", "");
				line = Regex.Replace(line, @"\s*$", "");
				
				Match m = sect_re.Match(line);
				if (m.Success)
				{
					String sect = m.Groups[1].Value.ToUpper();
					// Lines before any header are ignored. Later lines overwrite earlier ones, so
					// file order decides whether the DEFAULT or the language value wins.
					active = (sect == "DEFAULT" || sect == lang);
				}
				m = kv_re.Match(line);
				if (!m.Success) continue;
				
				// "  Greeting = Hi\nthere" gives key GREETING and value "Hi\r\nthere".
				String name = Regex.Replace(m.Groups[1].Value, @"\s*$", "").ToUpper();
				String value = m.Groups[2].Value;
				
				if (active)
				{
					value = Regex.Replace(value, @"\\n", "\r\n");
					// The table is never cleared, so repeated loads merge.
					Dict[name] = value;
				}
			}
			rdr.Close();
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e);
			return false;
		}
		return true;
	}
}
