/*
 * String dictionary that lists the keys starting with a given prefix, compared case-sensitively by
 * current culture.
 */
using System.Collections.Generic;

public class StringMap : Dictionary<string, string> {
	public List<string> KeysWithPrefix(string prefix) {
		List<string> keys = new List<string>();
		foreach (string k in this.Keys) {
			if (string.Compare(k, 0, prefix, 0, prefix.Length) == 0) keys.Add(k);
		}
		return keys;
	}
}
