/*
 * Serves game content from the app's main expansion (.obb) zip when one can be opened, and falls
 * back to the regular ContentManager otherwise. At construction it opens the archive and indexes
 * each entry that has an extension by directory and file name. Load asks Normalize whether a
 * Texture, Song or SoundEffect is stored as a raw file under one of the listed extensions and, if
 * so, ReadRawAsset decodes it directly. Otherwise compiled .xnb assets are read from the same
 * archive through OpenStream. Stream reads from the shared ZipFile happen under one lock.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using ICSharpCode.SharpZipLib.Zip;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
	/// <summary>
	/// Basic Windows ContentManager which should allow each platform to produce
	/// some form of runtime content.
	/// </summary>
	public class Android_ContentManager : ContentManager
	{
		/// <summary>
		/// Serializes stream reads from the single shared ZipFile.
		/// </summary>
		private object ContentManagerLock = 1;
		private static Dictionary<string, string[]> filesInFolders = new Dictionary<string, string[]>();
		
		private ZipFile zif;
		private ApplicationInfo ainfo;
		private PackageInfo pinfo;
		
		private string obbPath;
		
		/// <summary>
		/// Maps a directory inside the archive to its file names with extension, each mapped to the
		/// entry index; filled once in init and read by Normalize.
		/// </summary>
		private Dictionary<string, Dictionary<string, int>> entries;
		
		
		/// <summary>
		/// Forms part of the expansion file name, so it must be set before any instance is
		/// constructed.
		/// </summary>
		public static int expansionPackVersion;
		
		#region Construction, Destruction
		public Android_ContentManager(
			IServiceProvider serviceProvider)
			: base(serviceProvider)
		{
			init();
		}

		public Android_ContentManager(
			IServiceProvider serviceProvider, string rootDirectory)
			: base(serviceProvider, rootDirectory)
		{
			init();
		}
		
		private void init()
		{
			Activity activity = Game.Activity;
			
			ainfo = activity.ApplicationInfo;
			pinfo = activity.PackageManager.GetPackageInfo(ainfo.PackageName,PackageInfoFlags.MetaData);
			
			// Example: with version 3 and package pkg this resolves to external storage plus
			// /Android/obb/pkg/main.3.pkg.obb.
			obbPath = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, 
					 "Android", "obb",
					 ainfo.PackageName,string.Format("main.{0}.{1}.obb",expansionPackVersion,ainfo.PackageName));
			
			try
			{
				zif = new ZipFile(obbPath);		
				entries = new Dictionary<string, Dictionary<string, int>>();
				Dictionary<string, int> files = null;

				for (int i = 0; i < zif.Count; i++)
				{
					// Entries without an extension, such as directory entries, are not indexed; a
					// repeated name in one directory keeps the last index.
					if (Path.GetExtension(zif[i].Name).Length > 0) {
						// A root-level entry gets an empty directory key, which matches the empty
						// path Normalize uses for names without a separator.
						string path = Path.GetDirectoryName(zif[i].Name);
						files = null;
	
						if (!entries.TryGetValue(path, out files)) {
							files = new Dictionary<string, int>();
							entries[path] = files;
						}
						files[Path.GetFileName(zif[i].Name)] = i;
					}
				}
			}
			catch (Exception)
			{
				// Any failure to open or index the archive, including a missing file, leaves zif
				// null, which sends every load through the base ContentManager.
				zif = null;
			}		
		}
		
		#endregion

		protected override Stream OpenStream(string assetName)
		{
			if (this.zif == null)
				return base.OpenStream(assetName);

			try
			{
				// Compiled assets are looked up by their full entry name (RootDirectory, asset
				// name, .xnb), not through the entries index.
				String filePath = Path.Combine(RootDirectory, assetName) + ".xnb";

				String searchPath = filePath;

				Stream outputStream;
				lock (ContentManagerLock)
				{
					ZipEntry entry = zif.GetEntry(searchPath);
					outputStream = zif.GetInputStream(entry);

					// The copy is made under the lock so the returned stream does not depend on
					// the archive after the lock is released.
					MemoryStream output = new MemoryStream((int)entry.Size); 
					outputStream.CopyTo(output);
					output.Seek(0, SeekOrigin.Begin);
					outputStream.Close();
					outputStream = output;
				}
				return outputStream;
			}
			catch (FileNotFoundException fnfEx)
			{
				throw new ContentLoadException("The content file was not found.", fnfEx);
			}
			catch (DirectoryNotFoundException dirNotFoundEx)
			{
				throw new ContentLoadException("The directory was not found.", dirNotFoundEx);
			}
			catch (Exception ex)
			{
				throw new ContentLoadException("Opening stream error.", ex);
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		static string[] textureExtensions = { ".jpg", ".bmp", ".jpeg", ".png", ".gif" };
		static string[] songExtensions = { ".mp3", ".ogg", ".mid" };
		static string[] soundEffectExtensions =  { ".wav", ".mp3", ".ogg", ".mid" };
		// ContentManager 3.8 reads only .xnb; an asset the expansion file holds raw is found here.
		public override T Load<T>(string assetName)
		{
			// Null means no archive, a type with no raw handling, or no matching raw entry; the
			// compiled .xnb path is used then.
			string rawName = Normalize<T>(assetName);
			if (rawName == null)
				return base.Load<T>(assetName);
			return (T)ReadRawAsset<T>(rawName, assetName);
		}

		protected string Normalize<T>(string assetName)
		{
			if (this.zif == null)
				return null;

			if (typeof(T) == typeof(Texture2D) || typeof(T) == typeof(Texture))
			{
				return Normalize(assetName, textureExtensions);
			}
			else if (typeof(T) == typeof(SpriteFont))
			{
				throw new NotImplementedException();
			}
			else if (typeof(T) == typeof(Song))
			{
				return Normalize(assetName, songExtensions);
			}
			else if (typeof(T) == typeof(SoundEffect))
			{
				return Normalize(assetName, soundEffectExtensions);
			}
			else if (typeof(T) == typeof(Effect))
			{
				throw new NotImplementedException();
			}

			return null;
		}

		protected object ReadRawAsset<T>(
			string assetName, string originalAssetName)
		{

			if (typeof(T) == typeof(Texture2D) || typeof(T) == typeof(Texture))
			{
				Texture2D texture;
				
				lock (ContentManagerLock)
				{
					ZipEntry entry = zif.GetEntry(assetName);
					MemoryStream output = new MemoryStream((int)entry.Size);
	
					using (Stream file = zif.GetInputStream(entry))
					{
						file.CopyTo(output);
						output.Seek(0, SeekOrigin.Begin);
					}
					
					texture = Texture2D.FromStream(((IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice, output);
	
					output.Close();	
				}

				// Named after the requested asset rather than the archive entry, e.g.
				// Graphics/Title instead of Graphics/Title.png.
				texture.Name = originalAssetName;

				return texture;
			}
			else if (typeof(T) == typeof(SpriteFont))
			{
				throw new NotImplementedException();
			}
			else if (typeof(T) == typeof(Song))
			{
				// A song plays from a file, so the entry is copied out of the archive first.
				string songPath = Path.Combine(Path.GetTempPath(), assetName);
				Directory.CreateDirectory(Path.GetDirectoryName(songPath));
				lock (ContentManagerLock)
					using (Stream file = zif.GetInputStream(zif.GetEntry(assetName)), copy = File.Create(songPath))
						file.CopyTo(copy);
				return Song.FromUri(originalAssetName, new Uri(songPath));
			}
			else if (typeof(T) == typeof(SoundEffect))
			{
				lock (ContentManagerLock)
					using (Stream file = zif.GetInputStream(zif.GetEntry(assetName)))
						return SoundEffect.FromStream(file);
			}
			else if (typeof(T) == typeof(Effect))
			{
				throw new NotImplementedException();
			}

			return null;
		}

		internal string Normalize(string fileName, string[] extensions)
		{
			if (this.zif == null)
				return null;

			// Example on Android, where the separator is '/': Graphics/Titles/Title splits into
			// path Graphics/Titles and file Title.
			int separator = fileName.LastIndexOf(Path.DirectorySeparatorChar);

			string path = string.Empty;
			string file = fileName;

			if (separator >= 0)
			{
				path = fileName.Substring(0, separator);
				file = fileName.Substring(separator + 1, fileName.Length - separator - 1);
			}
			
			Dictionary<string, int> files = null;

			if (!entries.TryGetValue(path, out files))
				return null;
			
			int index = -1;

			// Extensions are tried in array order, so for a texture Title.jpg wins over Title.png
			// when both exist.
			foreach (string ex in extensions)
			{
				int found;
				if (files.TryGetValue(file + ex, out found))
				{
					index = found;
					break;
				}
			}
 
			if (index < 0)
				return null;
			else
				return zif[index].Name;
		}
	}
}
