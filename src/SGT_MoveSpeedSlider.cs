using UnityEngine;

// This example will create a slider on the corner of the screen, which allows you to control the cameraMove.MoveSpeed.
[ExecuteInEditMode]
[AddComponentMenu("Space Graphics Toolkit/MoveSpeed Slider")]
public class SGT_MoveSpeedSlider : MonoBehaviour
{
	public SGT_CameraMove cameraMove;
	
	public float         minSpeed =   1.0f;
	public float         maxSpeed = 100.0f;
	public float         speed    =   1.0f;
	
	public void OnGUI()
	{
		if (cameraMove != null)
		{
			// Update the slider when cameraMove.MoveSpeed changes
			if (Mathf.Approximately(speed, cameraMove.MoveSpeed) == false)
			{
				// Clamping here means an outside MoveSpeed beyond minSpeed..maxSpeed gets pulled
				// into range by the write-back below.
				speed = Mathf.Clamp(cameraMove.MoveSpeed, minSpeed, maxSpeed);
			}
			
			// Get Screen size
			float width  = Screen.width;
			float height = Screen.height;
			
			// Slider bounds
			var rect2D = new Rect(width * 0.025f, height * 0.025f, width * 0.95f - 120.0f, 20.0f);
			
			// Show and modify speed
			speed = GUI.HorizontalSlider(rect2D, speed, minSpeed, maxSpeed);
			
			// Update CameraMove component when slider changes
			if (Mathf.Approximately(speed, cameraMove.MoveSpeed) == false)
			{
				// Writing only on change leaves MoveSpeed untouched while the slider is idle.
				cameraMove.MoveSpeed = speed;
			}
		}
	}
}
