// A shield key, known by its GUID.
public class ShieldKeyManager : UnitManager {
	public string shieldKeyName = string.Empty;
	public string GUID = System.Guid.NewGuid().ToString("N");
}
