/*
 * Lists date separator kinds with, at matching positions, lowercase names and separator strings.
 */
using System;

namespace JallaNix.Workspace.Models
{
	public static class DateSeparator
	{
		public enum Type { SLASH, DASH, DOT, INVALID };
		private static String[] _names = new String[] { "slash", "dash", "dot", "INVALID" };


		public static String[] types = new String[] {"/", "-", ".", "9"};

		public static Type fromString(string value)
		{
			return Type.INVALID;
		}
	}
}
