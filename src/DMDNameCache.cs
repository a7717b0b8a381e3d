using System.Collections.Generic;

// Online names of DMD maps already retrieved, by map code.
public class DMDNameCache {
	static Dictionary<string, string> names = new Dictionary<string, string>();

	public static string GetName(string code) {
		string name;
		if (code != null && names.TryGetValue(code, out name)) {
			return name;
		}
		return null;
	}
}
