/*
 * Declares a flags enum that names no values.
 */
using System;

namespace bririlin.unity.ui
{
	[Flags]
	public enum WebBoxFlags
	{
	}
}
