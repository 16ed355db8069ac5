/*
 * Drives the running game through the test host to check device-facing features: the footer share
 * writes a PNG and shows it as the share popup's thumbnail, sound sources follow taps and the
 * history debug sliders, the camera letterboxes and moves between scenes, and the input managers
 * deliver a press only when it is released over the pressed object. Each test builds a new game
 * with ServiceTests.NewGame or TestGame.Fresh and Boot, then sets the tutorial flags it needs
 * before tapping footer or home objects.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using VelriNex;
using Xunit;

// J18-J21: スクリーンショット、音、カメラ、入力
public class DeviceTests
{
	[Fact]
	public void J18_FooterShareCapturesAndShowsThePopup()
	{
		ServiceTests.NewGame();
		// チュートリアルもシェアのナビも済んだ後
		App.isTutorial[(int)TUTORIAL_GROUP.FIRST] = App.isTutorial[(int)TUTORIAL_GROUP.SHARE] = true;
		string src = Path.Combine(Application.persistentDataPath, "Img/src.png");
		TestGame.Tap("Footer/bt_share");
		// 0x89 is the first byte of the PNG file signature, so this checks that the capture was
		// written as a PNG and not just that some file exists.
		Assert.Equal(0x89, File.ReadAllBytes(src)[0]);
		SpriteRenderer thum = TestGame.Find("SharePopup/AnimRoot/SharePopupThum").GetComponent<SpriteRenderer>();
		Assert.Equal("Img/src.png", thum.sprite.name);
		Assert.Equal(640f, thum.sprite.rect.width);
	}

	[Fact]
	public void J19_SoundPlaysAndFollowsTheSliders()
	{
		// タイトルが落とした効果音(1秒)
		ServiceTests.NewGame();
		string touch = Path.Combine(Application.persistentDataPath, "se/touch.mp3");
		// 0:BGM 1-3:SE
		AudioSource[] s = new AudioSource[4];
		s[0] = SoundManager.instance.GetComponent<AudioSource>();
		((AudioSource[])typeof(SoundManager).GetField("SEsources", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SoundManager.instance)).CopyTo(s, 1);
		Assert.Equal("STAGE_1", s[0].clip.name);
		Assert.True(s[0].isPlaying);
		TestGame.Tap("HomeScene/TouchProd");
		Assert.Equal("se/touch.mp3", s[1].clip.name);
		Assert.True(s[1].isPlaying);
		// With the file deleted, the second tap must still play the same clip, now on the next SE
		// source, so the clip is expected to stay loaded after the first play.
		File.Delete(touch);
		TestGame.Tap("HomeScene/TouchProd");
		Assert.True(s[2].isPlaying && s[2].clip == s[1].clip);
		App.isTutorial[(int)TUTORIAL_GROUP.FIRST] = true;
		TestGame.Tap("Footer/bt_history");
		Host.Slide("HistoryCanvas/DebugTool/BGM", 0.25f);
		Host.Slide("HistoryCanvas/DebugTool/SE", 0.5f);
		SoundManager.instance.volume.Mute = true;
		Host.Run(0.1f);
		Assert.Equal(0.25f, s[0].volume);
		Assert.Equal(0.5f, s[1].volume);
		Assert.True(s[0].mute && s[3].mute);
	}

	[Fact]
	public void J20_CameraAspectAndSceneMoves()
	{
		// ゲーム画面(640x960)が画面より横長なら上下に帯
		CameraUtility.gameScreenHeight = 960;
		// The finally puts gameScreenHeight back to 1136 even if the boot throws, so later tests
		// see the default height.
		try { ServiceTests.NewGame(); }
		finally { CameraUtility.gameScreenHeight = 1136; }
		Rect r = Camera.main.rect;
		// Worked example: 640/1136 ≈ 0.563 and 640/960 ≈ 0.667, so h ≈ 0.845 and each band is (1 −
		// 0.845) / 2 ≈ 0.078 of the screen height.
		float h = (640f / 1136f) / (640f / 960f);
		Assert.Equal((1 - h) / 2, r.y, 4);
		Assert.Equal(h, r.height, 4);
		Assert.Equal(1f, r.width);
		Transform cam = Camera.main.transform;
		Assert.Equal(new Vector3(320, -480, -15), cam.position);
		App.isTutorial[(int)TUTORIAL_GROUP.FIRST] = true;
		// A count above zero marks story 1 as seen, which is what lets its history button be
		// tapped.
		App.cntLookedStory[1] = 1;
		TestGame.Tap("Footer/bt_history");
		TestGame.Tap("HistoryCanvas/StoryContents/bt_story_1");
		Assert.Equal("StoryModeScene", App.sceneName);
		Assert.Equal(new Vector3(4220, -6330, -15), cam.position);
		TestGame.Tap("StoryModeScene/bt_skip");
		Assert.Equal("HomeScene", App.sceneName);
		Assert.Equal(new Vector3(320, -480, -15), cam.position);
	}

	[Fact]
	public void J21_InputManagersReachTheirObjects()
	{
		TestGame.Fresh();
		TestGame.Boot();
		Host.Run(1);
		// 押した物の上で離したときだけタイトルの背景に届く
		Host.Point(TestGame.Find("Bt_Bg"));
		Host.Press();
		Host.Frame();
		// The pointer leaves the object before release, so the title must stay loaded; the plain
		// Tap that follows then loads Main.
		Host.Point(null);
		Host.Release();
		Host.Run(0.5f);
		Assert.Equal("Title", Application.loadedLevelName);
		TestGame.Tap("Bt_Bg");
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "Main" && !App.isStageStartAnim, 30));
		Assert.True(InputManager2.instance == null);
		// 3D: 長押しの間だけ名前(Tap)が EnemyController に届く(最初の敵が出るまで文をタップ)
		for (int i = 0; i < 5; i++) TestGame.Tap("TutorialController/Mes");
		GameObject tap = TestGame.Find("HomeScene/Tap");
		int n = App.tapCnt;
		// n is taken before this short tap, so the final check counts this tap together with the
		// held ones.
		Host.Tap(tap);
		// 押したまま外へずらすと送らない
		Host.Point(tap);
		Host.Press();
		Host.Frame();
		Host.Point(null);
		Host.Run(1);
		Host.Release();
		Host.Frame();
		Assert.Equal(n, App.tapCnt);
		// Holding for one second sends repeated taps, and the first enemy is expected to fall
		// within them.
		Host.Hold(tap, 1);
		// 最初の敵は数回で倒れる
		Assert.True(App.tapCnt - n >= 2);
		Assert.True(TestGame.Find("EnemyController").GetComponent<EnemyView>().isFirstEnemyDestroy);
	}
}
