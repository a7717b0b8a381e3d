// An artifact that shows its own conversation when collected.
public class MessageArtifactManager : UnitManager {
	public MessageDialogManager mdm;

	protected override void Awake() {
		base.Awake();
		mdm = gameObject.AddComponent<MessageDialogManager>();
	}
}
