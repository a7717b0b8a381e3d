/*
 * Routes clicks from a message dialog's Next, Prev and Skip buttons to the MessageDialogManager on
 * the clicked button's parent, stepping its current message or hiding it.
 */
using UnityEngine;

public class MessageDialogGUIHandlers : MonoBehaviour 
{
	public void OnClick () 
	{
		// Dispatches on the name of the object last hit by the UI camera.
		if (UICamera.lastHit.transform.name == "NextButton")
		{
			MessageDialogManager mdm = GetManager(UICamera.lastHit.transform);
			mdm.currentMessage++;
		}
		else if (UICamera.lastHit.transform.name == "PrevButton")
		{
			MessageDialogManager mdm = GetManager(UICamera.lastHit.transform);
			mdm.currentMessage--;
		}
		
		
		else if (UICamera.lastHit.transform.name == "SkipButton")
		{
			MessageDialogManager mdm = GetManager(UICamera.lastHit.transform);
			mdm.Hide();
		}
	}
	
	private MessageDialogManager GetManager(Transform t)
	{
		// Expects each button to sit directly under the object holding the manager.
		return t.parent.GetComponent<MessageDialogManager>();
	}
}
