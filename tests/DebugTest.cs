using System.IO;
using Xunit;
using Xunit.Abstractions;
public class DebugTest {
	readonly ITestOutputHelper o; public DebugTest(ITestOutputHelper o) { this.o = o; }
	[Fact] public void Ser() {
		Game.Boot();
		var db = SceneMgr.GetGameDB();
		db.AddDeadCount(); db.save();
		string sav = Path.Combine(Game.SaveDir, "game.sav");
		o.WriteLine("size " + new FileInfo(sav).Length + " dir " + Game.SaveDir + " env " + UnityEngine.Application.persistentDataPath);
		Game.Boot(keepSave: true);
		o.WriteLine("size " + new FileInfo(sav).Length + " dead " + SceneMgr.GetGameDB().savData.deadCount + " same " + (db == SceneMgr.GetGameDB()));
		foreach (var e in UnityEngine.Host.Errors) o.WriteLine(e.ToString());
	}
}
