/*
 * HasFlag for WebBoxFlags; throws ArgumentException on a type mismatch, otherwise true when every
 * bit of flag is set in source.
 */
using System;

namespace bririlin.unity.ui.ext
{
	public static class WebBoxFlagsExtension
	{
		public static bool HasFlag(this WebBoxFlags source, WebBoxFlags flag)
		{
			if (source.GetType() != flag.GetType()) {
				throw new ArgumentException("flag は、現在のインスタンスとは異なる型です。");
			}
			return (source & flag) == flag;
		}
	}
}
