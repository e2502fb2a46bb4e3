/*
 * Writes and reads ints and UTF-8 strings over the java.io stream wrappers, so a reader must take
 * the values in the order the writer put them. A stream that ends too soon throws
 * EndOfStreamException instead of giving back part of a value.
 */
using System;
using System.IO;
using System.Text;
using java.io;

namespace bririlin.unity.util
{
	/// <summary>
	/// An int is 4 bytes, big-endian. A string is its UTF-8 byte count as an int, then the bytes.
	/// </summary>
	public static class StreamUtil
	{
		public static void WriteInt(OutputStream stream, int value)
		{
			for (int shift = 24; shift >= 0; shift -= 8) {
				// Write keeps only the low 8 bits, so shifts of 24, 16, 8 and 0 put the bytes out
				// high first: 258 is written as 00 00 01 02.
				stream.Write(value >> shift);
			}
		}
		
		public static int ReadInt(InputStream stream)
		{
			int value = 0;
			for (int i = 0; i < 4; i++) {
				value = (value << 8) | ReadByte(stream);
			}
			return value;
		}
		
		public static void WriteString(OutputStream stream, string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			WriteInt(stream, data.Length);
			stream.Write(data);
		}
		
		public static string ReadString(InputStream stream)
		{
			byte[] data = new byte[ReadInt(stream)];
			for (int i = 0; i < data.Length; i++) {
				data[i] = (byte)ReadByte(stream);
			}
			return Encoding.UTF8.GetString(data);
		}
		
		private static int ReadByte(InputStream stream)
		{
			int b = stream.Read();
			if (b < 0) {
				throw new EndOfStreamException();
			}
			return b;
		}
	}
}
