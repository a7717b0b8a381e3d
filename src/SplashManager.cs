using UnityEngine;

public class SplashManager : MonoBehaviour {
	// Numbers are read and written the same way on every system.
	public static void SetDefaultCulture() {
		System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
	}
}
