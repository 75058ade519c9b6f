using System;
using System.Collections.Generic;
using System.Text;
using bririlin.unity.io;
using java.lang;

namespace bririlin.unity.ui
{
	// The images, sprites (Seb) and sounds of one resource pack. A pack (a record of the resource
	// store, or a file the game ships) is UTF-8 text, one entry a line, '#' starting a comment:
	//   img <name> <width> <height>                          blank image
	//   seb <name> <width> <height> <frames> <image> [flip] [layers=<n>] [at=<x>,<y>] [mark=<id>,<x>,<y>,<w>,<h>[,<flipX>[,<u>[,<angle>]]] ...]
	//                                                        sprite: <frames> frames of one part showing img[<image>] (-1: none) at <x>,<y> (0,0),
	//                                                        n - 1 empty parts, then a part for each mark=: its image or kind
	//                                                        (a head, a corner) or, below -1, a point the game reads (visit,
	//                                                        locker and ride places, lift routes (u: the timing))
	//   snd <name>                                           sound
	//   set <name>                                           the entries up to the next set line form the set <name>
	// Entries of a kind are numbered in the order they come. A set loads only into a manager made with its
	// name for that kind (as the image, sprite or sound info); entries outside any set always load.
	public class ResourceManager
	{
		public const int SEB_SPRITE_ID = 1;
		public const int SEB_SPRITE_WIDTH = 4;
		public const int SEB_SPRITE_HIGHT = 5;
		public const int SEB_SPRITE_SX = 6;
		public const int SEB_SPRITE_SY = 7;
		public const int SEB_SPRITE_FLIP_X1 = 8;
		public const int SEB_SPRITE_FLIP_Y1 = 9;
		public const int SEB_SPRITE_ANGLE = 10;
		public const int SEB_SPRITE_REACH_NUM = 11;
		public const int SEB_SPRITE_DEST_COLOR = 12;
		public const int SEB_SPRITE_DEST_BLEND = 13;

		public const int LOAD_IMAGE = 1;
		public const int LOAD_SOUND = 2;

		public Image[] img = new Image[0];
		public Seb[] seb = new Seb[0];
		public SoundClip[] sound = new SoundClip[0];
		int nameBits_ = -1;
		string imgInfo_, sebInfo_, sndInfo_;

		public ResourceManager() { }

		// The info (set) names of the images, sprites and sounds to load; the last four are the pack's
		// other infos (texts, binaries, tables) and its name, which this port's packs do not hold.
		public ResourceManager(string imgInfo, string sebInfo, string sndInfo, string textInfo, string binInfo, string tableInfo, string name)
		{
			imgInfo_ = imgInfo;
			sebInfo_ = sebInfo;
			sndInfo_ = sndInfo;
		}

		// Which kinds keep their entries' names (LOAD_IMAGE: images, LOAD_SOUND: sounds; sprites always do).
		public ResourceManager SetRecordNameBits(int bits)
		{
			nameBits_ = bits;
			return this;
		}

		// flags: LOAD_IMAGE and/or LOAD_SOUND; entries of a kind not loaded stay null.
		public void Load(byte[] data, int flags)
		{
			List<Image> imgs = new List<Image>();
			List<Seb> sebs = new List<Seb>();
			List<SoundClip> snds = new List<SoundClip>();
			string set = null;
			foreach (string line in Encoding.UTF8.GetString(data).Split('\n'))
			{
				string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0 || w[0].StartsWith("#")) continue;
				if (w[0] == "set") { set = w.Length > 1 ? w[1] : null; continue; }
				if (set != null && set != (w[0] == "img" ? imgInfo_ : w[0] == "seb" ? sebInfo_ : sndInfo_)) continue;
				switch (w[0])
				{
				case "img":
					Image im = null;
					if ((flags & LOAD_IMAGE) != 0)
					{
						im = Image.CreateImage(JInteger.ParseInt(w[2]), JInteger.ParseInt(w[3]));
						if ((nameBits_ & LOAD_IMAGE) != 0) im.SetName(w[1]);
					}
					imgs.Add(im);
					break;
				case "seb":
					string layers = Array.Find(w, x => x.StartsWith("layers="));
					int[][] marks = Array.ConvertAll(Array.FindAll(w, x => x.StartsWith("mark=")), x => Array.ConvertAll(x.Substring(5).Split(','), JInteger.ParseInt));
					string at = Array.Find(w, x => x.StartsWith("at="));
					sebs.Add(new Seb(this, w[1], JInteger.ParseInt(w[2]), JInteger.ParseInt(w[3]), JInteger.ParseInt(w[4]), JInteger.ParseInt(w[5]), Array.IndexOf(w, "flip") > 5, layers == null ? 1 : JInteger.ParseInt(layers.Substring(7)), marks, at == null ? null : Array.ConvertAll(at.Substring(3).Split(','), JInteger.ParseInt)));
					break;
				case "snd":
					snds.Add((flags & LOAD_SOUND) == 0 ? null : new SoundClip((nameBits_ & LOAD_SOUND) != 0 ? w[1] : null));
					break;
				default:
					throw new FormatException("resource pack: " + line);
				}
			}
			img = imgs.ToArray();
			seb = sebs.ToArray();
			sound = snds.ToArray();
		}

		// A pack the game ships, by file name.
		public void Load(string name, int flags)
		{
			Load(Storage.Read(Storage.TYPE_ASSET, false, name), flags);
		}

		// At the sprite's current frame.
		public void DrawSeb(Graphics g, float x, float y, int seb)
		{
			DrawSeb(g, x, y, seb, this.seb[seb].GetCurFrame(), -1);
		}

		public void DrawSeb(Graphics g, float x, float y, int seb, int frame)
		{
			DrawSeb(g, x, y, seb, frame, -1);
		}

		public void DrawSeb(Graphics g, float x, float y, int seb, int frame, int layer)
		{
			this.seb[seb].DrawFrame(g, x, y, img, frame, layer);
		}

		public void Dispose()
		{
			foreach (Image i in img) if (i != null) i.Dispose();
			foreach (SoundClip s in sound) if (s != null) s.Stop();
			img = new Image[0];
			seb = new Seb[0];
			sound = new SoundClip[0];
		}
	}
}
