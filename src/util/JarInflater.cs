using System;
using System.IO;
using System.IO.Compression;

namespace bririlin.unity.util
{
	/// <summary>
	/// Reads the entries of a jar, which is a zip file.
	/// </summary>
	public class JarInflater
	{
		private ZipArchive zip_;
		
		public JarInflater(string path)
		{
			zip_ = ZipFile.OpenRead(path);
		}
		
		public JarInflater(Stream stream)
		{
			zip_ = new ZipArchive(stream, ZipArchiveMode.Read);
		}
		
		public bool Exist(string name)
		{
			return zip_.GetEntry(name) != null;
		}
		
		/// <summary>
		/// The inflated bytes of the entry, or null when there is none.
		/// </summary>
		public byte[] GetData(string name)
		{
			ZipArchiveEntry entry = zip_.GetEntry(name);
			if (entry == null) {
				return null;
			}
			using (Stream input = entry.Open()) {
				MemoryStream output = new MemoryStream();
				input.CopyTo(output);
				return output.ToArray();
			}
		}
	}
}
