// Stand-in of the Space Graphics Toolkit's input helper: mouse drag as a part of the screen, and
// the scroll wheel.
using UnityEngine;

public static class SGT_InputHelper
{
	public static float DragX { get { return Input.GetAxis("Mouse X") / Screen.width; } }
	public static float DragY { get { return Input.GetAxis("Mouse Y") / Screen.height; } }
	public static float Zoom { get { return Input.GetAxis("Mouse ScrollWheel"); } }
}
