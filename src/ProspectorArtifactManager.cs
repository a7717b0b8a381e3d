// An artifact of the prospector zone: Freeze, Mass or Convert.
public class ProspectorArtifactManager : UnitManager {
	public ArtifactStats.ARTIFACT_TYPE artifactType = ArtifactStats.ARTIFACT_TYPE.PROSPECTOR_TYPE0;
}
