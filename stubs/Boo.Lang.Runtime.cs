// Stand-in for Boo's runtime (Boo.Lang.Runtime.RuntimeServices): only the members that the
// converted scripts call, written from those callers.
using System.Globalization;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition(string lhs, string rhs)
		{
			return lhs + rhs;
		}

		// A number joins text in the invariant culture, so 0.5 gives "0.5".
		public static string op_Addition(float lhs, string rhs)
		{
			return lhs.ToString(CultureInfo.InvariantCulture) + rhs;
		}

		public static string op_Addition(string lhs, float rhs)
		{
			return lhs + rhs.ToString(CultureInfo.InvariantCulture);
		}
	}
}
