using System;
using System.IO;

namespace java.io
{
	/// <summary>
	/// Writes to the Stream the caller hands in.
	/// </summary>
	public class OutputStream
	{
		private Stream stream_;
		
		public OutputStream(Stream stream)
		{
			stream_ = stream;
		}
		
		/// <summary>
		/// Writes the low 8 bits of b.
		/// </summary>
		public void Write(int b)
		{
			stream_.WriteByte((byte)b);
		}
		
		public void Write(byte[] b)
		{
			stream_.Write(b, 0, b.Length);
		}
	}
}
