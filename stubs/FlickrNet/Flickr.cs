// Stands in for the FlickrNet library and the Flickr service, which can't be had here. It does the
// service's work on this machine and keeps its state in one folder, so that it lasts between runs:
// FLICKRNET_STUB_DIR, else FlickrNetStub under the user's local application data. state.xml holds
// the frobs, tokens, photos and sets; photos/<id>/ holds each stored image and its small copy.
// Sign-in is a plain stand-in: a frob that was handed out is exchanged for a token of one user
// (FLICKRNET_STUB_USER, else the login name) without asking anyone. The API key and secret are
// taken as given and never checked.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace FlickrNet
{
	public enum AuthLevel { Write }
	public enum PermissionComment { Nobody }
	public enum PermissionAddMeta { Owner }

	public class User { public string Username; }
	public class Auth { public string Token; public User User; }
	public class Photoset { public string PhotosetId; public string Title; public int NumberOfPhotos; }
	public class Photosets { public Photoset[] PhotosetCollection; }
	public class Size { public string Label; public int Width; public int Height; public string Source; public string Url; }
	public class Sizes { public Size[] SizeCollection; }

	public class Flickr
	{
		public static bool CacheDisabled { get; set; }
		public string AuthToken { get; set; }

		public Flickr(string apiKey, string sharedSecret)
		{
			AuthToken = "";
		}

		public string AuthGetFrob()
		{
			return Call(false, (s, u) => { string frob = NewId(); s.Frobs.Add(frob); return frob; });
		}

		public string AuthCalcUrl(string frob, AuthLevel level)
		{
			return new Uri(Path.Combine(Dir, "auth")).AbsoluteUri + "?perms=" + level.ToString().ToLower() + "&frob=" + frob;
		}

		public Auth AuthGetToken(string frob)
		{
			string token = Call(false, (s, u) => {
				if (!s.Frobs.Remove(frob)) throw new ArgumentException("Unknown frob: " + frob);
				string name = Environment.GetEnvironmentVariable("FLICKRNET_STUB_USER");
				Token t = new Token { Id = NewId(), Username = string.IsNullOrEmpty(name) ? Environment.UserName : name };
				s.Tokens.Add(t);
				return t.Id;
			});
			return AuthCheckToken(token);
		}

		public Auth AuthCheckToken(string token)
		{
			return Call(false, (s, u) => {
				Token t = s.Tokens.Find(x => x.Id == token);
				if (t == null) throw new ArgumentException("Invalid token");
				return new Auth { Token = t.Id, User = new User { Username = t.Username } };
			});
		}

		public string UploadPicture(string filename, string title, string description, string tags)
		{
			return Call(true, (s, u) => {
				string id = (++s.LastId).ToString();
				string file = Path.Combine(Directory.CreateDirectory(Path.Combine(Dir, "photos", id)).FullName, "original" + Path.GetExtension(filename));
				File.Copy(filename, file);
				s.Photos.Add(new StoredPhoto { Id = id, Owner = u, Title = title, Description = description, Tags = tags, File = file });
				return id;
			});
		}

		public Photoset PhotosetsCreate(string title, string primaryPhotoId)
		{
			return Call(true, (s, u) => {
				FindPhoto(s, u, primaryPhotoId);
				StoredSet set = new StoredSet { Id = (++s.LastId).ToString(), Owner = u, Title = title };
				set.PhotoIds.Add(primaryPhotoId);
				s.Sets.Add(set);
				return new Photoset { PhotosetId = set.Id, Title = title, NumberOfPhotos = 1 };
			});
		}

		public void PhotosetsAddPhoto(string photosetId, string photoId)
		{
			Call(true, (s, u) => {
				FindPhoto(s, u, photoId);
				StoredSet set = s.Sets.Find(x => x.Id == photosetId && x.Owner == u);
				if (set == null) throw new ArgumentException("Unknown set: " + photosetId);
				if (set.PhotoIds.Contains(photoId)) throw new ArgumentException("Photo " + photoId + " is already in set " + photosetId);
				set.PhotoIds.Add(photoId);
				return set;
			});
		}

		public Photosets PhotosetsGetList()
		{
			return Call(true, (s, u) => {
				List<StoredSet> sets = s.Sets.FindAll(x => x.Owner == u);
				return new Photosets { PhotosetCollection = sets.Count == 0 ? null : sets.ConvertAll(x => new Photoset { PhotosetId = x.Id, Title = x.Title, NumberOfPhotos = x.PhotoIds.Count }).ToArray() };
			});
		}

		public void PhotosSetPerms(string photoId, bool isPublic, bool isFriend, bool isFamily, PermissionComment comment, PermissionAddMeta addMeta)
		{
			Call(true, (s, u) => {
				StoredPhoto p = FindPhoto(s, u, photoId);
				p.IsPublic = isPublic;
				p.IsFriend = isFriend;
				p.IsFamily = isFamily;
				return p;
			});
		}

		/// <summary>
		/// "Original" is the stored image itself; "Small" is a copy scaled to 240 pixels on its
		/// longest side (never enlarged), written beside it.
		/// </summary>
		public Sizes PhotosGetSizes(string photoId)
		{
			StoredPhoto p = Call(true, (s, u) => FindPhoto(s, u, photoId));
			string folder = Path.GetDirectoryName(p.File);
			string small = Path.Combine(folder, "small" + Path.GetExtension(p.File));
			string url = new Uri(folder).AbsoluteUri + "/";
			using (Image image = Image.FromFile(p.File))
			{
				double scale = Math.Min(1.0, 240.0 / Math.Max(image.Width, image.Height));
				using (Bitmap copy = new Bitmap(image, (int)Math.Round(image.Width * scale), (int)Math.Round(image.Height * scale)))
				{
					copy.Save(small, image.RawFormat);
					return new Sizes { SizeCollection = new Size[] {
						new Size { Label = "Original", Width = image.Width, Height = image.Height, Source = new Uri(p.File).AbsoluteUri, Url = url },
						new Size { Label = "Small", Width = copy.Width, Height = copy.Height, Source = new Uri(small).AbsoluteUri, Url = url },
					} };
				}
			}
		}

		static readonly object sync = new object();

		static string Dir
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("FLICKRNET_STUB_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FlickrNetStub");
				return Directory.CreateDirectory(dir).FullName;
			}
		}

		static string NewId()
		{
			return Guid.NewGuid().ToString("N");
		}

		static StoredPhoto FindPhoto(State s, string user, string photoId)
		{
			StoredPhoto p = s.Photos.Find(x => x.Id == photoId && x.Owner == user);
			if (p == null) throw new ArgumentException("Unknown photo: " + photoId);
			return p;
		}

		/// <summary>
		/// Runs one call against the stored state and saves the state after it; a call that throws
		/// saves nothing. A signed-in call needs a token that was issued and gets its user's name.
		/// </summary>
		T Call<T>(bool signed_in, Func<State, string, T> call)
		{
			lock (sync)
			{
				string file = Path.Combine(Dir, "state.xml");
				XmlSerializer xs = new XmlSerializer(typeof(State));
				State state = new State();
				if (File.Exists(file))
					using (Stream f = File.OpenRead(file)) state = (State)xs.Deserialize(f);
				string user = null;
				if (signed_in)
				{
					Token t = state.Tokens.Find(x => x.Id == AuthToken);
					if (t == null) throw new InvalidOperationException("Not signed in: the call needs a valid AuthToken");
					user = t.Username;
				}
				T result = call(state, user);
				using (Stream f = File.Create(file)) xs.Serialize(f, state);
				return result;
			}
		}

		public class State
		{
			public int LastId;
			public List<string> Frobs = new List<string>();
			public List<Token> Tokens = new List<Token>();
			public List<StoredPhoto> Photos = new List<StoredPhoto>();
			public List<StoredSet> Sets = new List<StoredSet>();
		}
		public class Token { public string Id; public string Username; }
		public class StoredPhoto { public string Id, Owner, Title, Description, Tags, File; public bool IsPublic, IsFriend, IsFamily; }
		public class StoredSet { public string Id, Owner, Title; public List<string> PhotoIds = new List<string>(); }
	}
}
