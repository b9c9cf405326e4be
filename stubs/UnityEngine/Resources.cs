// Stand-in for the Unity engine: resources read from a folder beside the program. A text file is a
// TextAsset, a .png / .jpg a Texture2D (or a Sprite when asked for one), a .prefab a blank placeholder
// GameObject; anything else, and what isn't there, is null as in the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly string[] TextExtensions = { ".txt", ".html", ".htm", ".xml", ".bytes", ".json", ".csv", ".yaml", ".fnt" };
		private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };

		/// <summary>The folder resources are read from; settable.</summary>
		public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			foreach (string file in FilesFor(path))
			{
				Object asset = Read(file, systemTypeInstance);
				if (asset != null) return asset;
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

		private static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(Folder, path);
			IEnumerable<string> files = Directory.Exists(dir) ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal) : FilesFor(path);
			return files.Select(f => Read(f, systemTypeInstance)).Where(a => a != null).ToArray();
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest request = new ResourceRequest();
			request.m_asset = Load(path, type);
			request.m_isDone = true;
			return request;
		}

		public static void UnloadAsset(Object assetToUnload) { }

		private static IEnumerable<string> FilesFor(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
			string name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return new string[0];
			return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f, StringComparer.Ordinal);
		}

		private static Object Read(string file, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string name = Path.GetFileNameWithoutExtension(file);
			if (TextExtensions.Contains(ext) && type.IsAssignableFrom(typeof(TextAsset)))
			{
				byte[] bytes = File.ReadAllBytes(file);
				return new TextAsset { name = name, bytes = bytes };
			}
			if (ext == ".prefab" && type.IsAssignableFrom(typeof(GameObject)))
			{
				// A placeholder for a prefab the engine's editor builds: an asset (outside the scene) of the file's name with the
				// engine components its lines name and none of the game's scripts; a SpriteRenderer shows a blank one-unit sprite.
				GameObject prefab = new GameObject(name);
				EngineLoop.s_objects.Remove(prefab);
				foreach (string line in File.ReadAllLines(file).Where(l => l.Trim() != ""))
					if (prefab.AddComponent(Type.GetType("UnityEngine." + line.Trim(), true)) is SpriteRenderer renderer)
						renderer.sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
				return prefab;
			}
			if (ImageExtensions.Contains(ext))
			{
				Texture2D tex = new Texture2D(File.ReadAllBytes(file)) { name = name };
				if (type == typeof(Sprite))
				{
					Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
					sprite.name = name;
					return sprite;
				}
				if (type.IsAssignableFrom(typeof(Texture2D))) return tex;
			}
			return null;
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }

		public string text
		{
			get { return bytes == null ? null : new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd(); }
		}
	}
}
