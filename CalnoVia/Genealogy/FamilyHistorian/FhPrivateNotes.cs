/*
 * Cuts "[[...]]" spans, markers included, out of a string, scanning left to right.
 */
namespace CalnoVia.Genealogy.FamilyHistorian;

public static class FhPrivateNotes {
	public static string Remove(string s) {
		int a = 0;
		for (; ; ) {
			a = s.IndexOf("[[", a);
			if (a == -1) {
				return s;
			}
			int b = s.IndexOf("]]", a + 2);
			// An unclosed "[[" stops the scan, so it and all text after it are kept.
			if (b == -1) {
				return s;
			}
			s = s.Remove(a, b + 2 - a);
		}
	}
}
