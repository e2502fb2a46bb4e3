using System;
using System.IO;

namespace java.io
{
	/// <summary>
	/// Reads from the Stream the caller hands in.
	/// </summary>
	public class InputStream
	{
		private Stream stream_;
		
		public InputStream(Stream stream)
		{
			stream_ = stream;
		}
		
		/// <summary>
		/// The next byte, or -1 at the end of the stream.
		/// </summary>
		public int Read()
		{
			return stream_.ReadByte();
		}
		
		/// <summary>
		/// The bytes left to read.
		/// </summary>
		public int Available()
		{
			return (int)(stream_.Length - stream_.Position);
		}
	}
}
