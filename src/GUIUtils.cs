using UnityEngine;

public class GUIUtils {
	// A window drawn with the given style and title; the function draws its contents.
	public static Rect MyWindow(Rect rect, GUI.WindowFunction func, string title, GUIStyle style) {
		return GUI.Window(func.Method.Name.GetHashCode(), rect, func, title == null ? string.Empty : title, style);
	}
}
