/*
 * Checks that artifact records survive a restart: records saved in one run are counted by type and
 * value and found by GUID after the in-memory state is reset. NewRun resets the state without
 * changing HOME, so the asserts pass only if the records were written to the data folder and read
 * back. The other tests write artifacts.xml by hand or leave it absent. World.NewHome gives each
 * test an empty folder.
 */
using System.IO;
using Xunit;

public class ArtifactTests
{
	/// <summary>
	/// Clears 'initialized' and 'data' through reflection to act as a restart. Unlike World.NewHome
	/// it keeps the same data folder.
	/// </summary>
	static void NewRun()
	{
		World.SetStatic(typeof(ArtifactStats), "initialized", false);
		World.SetStatic(typeof(ArtifactStats), "data", new System.Collections.Generic.Dictionary<string, ArtifactStats.ArtifactData>());
	}

	[Fact]
	public void SavedArtifactsAreCountedAndFoundInANewRun()
	{
		World.NewHome();
		ArtifactStats.SetData(new ArtifactStats.ArtifactData(ArtifactStats.ARTIFACT_TYPE.SHIELD_KEY, "k1", "Key", 5, "m1", 1));
		ArtifactStats.SetData(new ArtifactStats.ArtifactData(ArtifactStats.ARTIFACT_TYPE.SHIELD_KEY, "k2", "Key", 6, "m2", 1));
		ArtifactStats.SetData(new ArtifactStats.ArtifactData(ArtifactStats.ARTIFACT_TYPE.PROSPECTOR_TYPE1, "p1", "Mass", 7, "m3", 100));
		// k1, k2 and p1 must come back from disk after this reset. k3 is then added to what was
		// reloaded.
		NewRun();
		ArtifactStats.SetData(new ArtifactStats.ArtifactData(ArtifactStats.ARTIFACT_TYPE.SHIELD_KEY, "k3", "Key", 8, "m4", 2));
		NewRun();
		// The last constructor argument is the value GetArtifactCount matches together with the
		// type. k1 and k2 share 1, so that count is 2, and k3 alone has 2. p1's 100 is a
		// PROSPECTOR_TYPE1, so SHIELD_KEY at 100 gives 0.
		Assert.Equal(1, ArtifactStats.GetArtifactCount(2, ArtifactStats.ARTIFACT_TYPE.SHIELD_KEY));
		Assert.Equal(2, ArtifactStats.GetArtifactCount(1, ArtifactStats.ARTIFACT_TYPE.SHIELD_KEY));
		Assert.Equal(1, ArtifactStats.GetArtifactCount(100, ArtifactStats.ARTIFACT_TYPE.PROSPECTOR_TYPE1));
		Assert.Equal(0, ArtifactStats.GetArtifactCount(100, ArtifactStats.ARTIFACT_TYPE.SHIELD_KEY));
		Assert.Equal("m3", ArtifactStats.GetData("p1").mapGUID);
		Assert.Equal(7, ArtifactStats.GetData("p1").collectionTime);
		Assert.Null(ArtifactStats.GetData("unknown"));
	}

	[Fact]
	public void RecordWithoutTypeIsAShieldKeyAndDuplicateKeepsTheLater()
	{
		World.NewHome();
		// The first record has no <a>, and the assert shows it reads as SHIELD_KEY. The two
		// records for GUID y both have <s> 3. "Second" wins, and the count of 1 shows the earlier
		// one is replaced, not added.
		File.WriteAllText(FileManager.GetBaseDataDir() + "artifacts.xml",
			"<ArtifactStats><ArtifactData><g>x</g><n>Old</n><s>2</s></ArtifactData>"
			+ "<ArtifactData><a>2</a><g>y</g><n>First</n><s>3</s></ArtifactData>"
			+ "<ArtifactData><a>3</a><g>y</g><n>Second</n><s>3</s></ArtifactData></ArtifactStats>");
		Assert.Equal(ArtifactStats.ARTIFACT_TYPE.SHIELD_KEY, ArtifactStats.GetData("x").artifactType);
		Assert.Equal("Second", ArtifactStats.GetData("y").artifactName);
		Assert.Equal(1, ArtifactStats.GetArtifactCount(3, ArtifactStats.ARTIFACT_TYPE.PROSPECTOR_TYPE2));
	}

	[Fact]
	public void NoFileMeansNoRecords()
	{
		// A missing artifacts.xml yields zero counts rather than an error.
		World.NewHome();
		Assert.Equal(0, ArtifactStats.GetArtifactCount(1, ArtifactStats.ARTIFACT_TYPE.SHIELD_KEY));
	}
}
