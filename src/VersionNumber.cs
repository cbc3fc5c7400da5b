using System.Globalization;

/// <summary>
/// A dotted version such as "1.2.3". Versions compare component by component, a missing component
/// counting as 0, so "1.2" equals "1.2.0" and is lower than "1.10".
/// </summary>
public class VersionNumber
{
	protected int[] components = new int[] { 0 };

	/// <summary>
	/// Parses "a.b.c" (any number of non-negative integer parts). An empty or invalid string
	/// returns false and leaves the version unchanged.
	/// </summary>
	public bool SetFromString(string version)
	{
		if (string.IsNullOrEmpty(version))
		{
			return false;
		}

		string[] parts = version.Trim().Split('.');
		int[] parsed = new int[parts.Length];
		for (int i = 0; i < parts.Length; ++i)
		{
			if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out parsed[i]))
			{
				return false;
			}
		}

		components = parsed;
		return true;
	}

	protected static int Compare(VersionNumber a, VersionNumber b)
	{
		int count = System.Math.Max(a.components.Length, b.components.Length);
		for (int i = 0; i < count; ++i)
		{
			int x = i < a.components.Length ? a.components[i] : 0;
			int y = i < b.components.Length ? b.components[i] : 0;
			if (x != y)
			{
				return x < y ? -1 : 1;
			}
		}
		return 0;
	}

	public static bool operator <(VersionNumber a, VersionNumber b)
	{
		return Compare(a, b) < 0;
	}

	public static bool operator >(VersionNumber a, VersionNumber b)
	{
		return Compare(a, b) > 0;
	}

	public override string ToString()
	{
		return string.Join(".", components);
	}
}
