/*
 * Holds one shared array of punctuation characters named as forbidden.
 */
using System;

namespace BelveLio.utils
{
	public static class Constants
	{
		public static char[] VERBOTEN_CHARS = new Char[] { 
												'@', '#', '$', '%', '^', '&', '*', ':', ';', '\'', 
												'|', '[', ']', '{', '}', ',', '.', '<', '>', '/', '?', '\\', '"' };
	}
}
