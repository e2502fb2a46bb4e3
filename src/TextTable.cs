/*
 * Maps integer ids to strings from two tables: a system table loaded from strtbl.txt and a user
 * table of runtime registrations whose ids are offset by USERHEAD. Both tables live in static
 * lists, and the current tag_ scopes Regist lookups and Clear. Only the user table is written by
 * Serialize and rebuilt by Deserialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using java.io;

namespace bririlin.unity.ui
{
	public static class TextTable
	{
		private class TextData
		{
			public int id_;
			public string tag_;
			public string text_;
		}
		
		private static string file_ = null;
		
		private static List<TextData> systemTable_ = new List<TextData>();
		private static List<TextData> userTable_ = new List<TextData>();
		
		/// <summary>
		/// Shared current tag; Regist reuses an entry only when the tag matches, and Clear removes
		/// only entries with this tag.
		/// </summary>
		private static string tag_ = "";
		
		private const int USERHEAD = 1000000;
		
		public static void SetTag(string tag)
		{
			tag_ = tag;
		}
		
		/// <summary>
		/// Returns an existing id for the same tag and text, otherwise fills the first null slot or
		/// appends; with slots A, null and B, new text goes into slot 1 and returns 1000001.
		/// </summary>
		public static int Regist(string text)
		{
			int id = -1;
			for (int i = 0; i < userTable_.Count; i++) {
				TextData data = userTable_[i];
				if (data == null) {
					if (id == -1) {
						id = i;
					}
				} else {
					if (data.tag_ == tag_ && data.text_ == text) {
						return USERHEAD + data.id_;
					}
				}
			}
			if (id == -1) {
				userTable_.Add(null);
				id = userTable_.Count - 1;
			}
			TextData newData = new TextData();
			newData.id_ = id;
			newData.tag_ = tag_;
			newData.text_ = text;
			userTable_[newData.id_] = newData;
			return USERHEAD + newData.id_;
		}
		
		/// <summary>
		/// Ids below USERHEAD index the system table and the rest index the user table; an id that
		/// is out of range or points to an empty slot returns null.
		/// </summary>
		public static string Get(int id)
		{
			if (id < USERHEAD) {
				if (id < 0 || systemTable_.Count <= id || systemTable_[id] == null) {
					return null;
				} else {
					return systemTable_[id].text_;
				}
			} else {
				id -= USERHEAD;
				if (id < 0 || userTable_.Count <= id || userTable_[id] == null) {
					return null;
				} else {
					return userTable_[id].text_;
				}
			}
		}
		
		/// <summary>
		/// Nulls the matching entries instead of removing them, so the remaining ids stay valid and
		/// Regist can reuse the freed slots.
		/// </summary>
		public static void Clear()
		{
			for (int i = userTable_.Count - 1; i >= 0; i--) {
				if (userTable_[i] != null && userTable_[i].tag_ == tag_) {
					userTable_[i] = null;
				}
			}
		}
		
		/// <summary>
		/// Each line is an id, a tab, a tag, a tab and the text, with literal \n turned into
		/// newlines; a gap in the ids is padded with nulls.
		/// </summary>
		public static void Load(bririlin.unity.util.JarInflater jar)
		{
			systemTable_.Clear();
			file_ = "strtbl.txt";
			if (jar.Exist(file_)) {
				string buf = Encoding.UTF8.GetString(jar.GetData(file_));
				foreach (string line in buf.Split('\n')) {
					// A line without two tabs or with a non-numeric id throws and is skipped.
					try {
						TextData data = new TextData();
						int begin = 0;
						int end = line.IndexOf('\t', begin);
						data.id_ = int.Parse(line.Substring(begin, end - begin));
						begin = end + 1;
						end = line.IndexOf('\t', begin);
						data.tag_ = line.Substring(begin, end - begin).Replace("\\n", "\n");
						data.text_ = line.Substring(end + 1).Replace("\\n", "\n");
						while (systemTable_.Count <= data.id_) {
							systemTable_.Add(null);
						}
						systemTable_[data.id_] = data;
					} catch {
					}
				}
			}
		}
		
		/// <summary>
		/// Writes the count and then the id, tag and text of each non-null user entry, so empty
		/// slots are not written.
		/// </summary>
		public static void Serialize(OutputStream stream)
		{
			List<TextData> data = new List<TextData>();
			for (int i = 0; i < userTable_.Count; i++) {
				if (userTable_[i] != null) {
					data.Add(userTable_[i]);
				}
			}
			bririlin.unity.util.StreamUtil.WriteInt(stream, data.Count);
			foreach (TextData tdata in data) {
				bririlin.unity.util.StreamUtil.WriteInt(stream, tdata.id_);
				bririlin.unity.util.StreamUtil.WriteString(stream, tdata.tag_);
				bririlin.unity.util.StreamUtil.WriteString(stream, tdata.text_);
			}
		}
		
		/// <summary>
		/// Replaces the user table; an empty stream leaves it empty, and entries return to their
		/// stored ids with nulls padding the gaps.
		/// </summary>
		public static void Deserialize(InputStream stream)
		{
			userTable_ = new List<TextData>();
			if (stream.Available() > 0) {
				int count = bririlin.unity.util.StreamUtil.ReadInt(stream);
				for (int i = 0; i < count; i++) {
					int id = bririlin.unity.util.StreamUtil.ReadInt(stream);
					string tag = bririlin.unity.util.StreamUtil.ReadString(stream);
					string text = bririlin.unity.util.StreamUtil.ReadString(stream);
					while (id >= userTable_.Count) {
						userTable_.Add(null);
					}
					userTable_[id] = new TextData();
					userTable_[id].id_ = id;
					userTable_[id].tag_ = tag;
					userTable_[id].text_ = text;
				}
			}
		}
	}
}
