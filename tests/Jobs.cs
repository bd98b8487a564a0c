/*
 * Drives the game as a player would. Each test gets a fresh instance, whose constructor seeds the
 * random numbers with 7, runs Program.Start and clicks Play, so every test begins in scene 1 with
 * the same spawns. Steps are typed lines that pair a time with held axes, buttons or clicks, and
 * Until repeats empty one-frame steps until a condition holds. Tests read the scene back through
 * names, tags and components, and they share the engine's static state, so parallel runs are
 * switched off.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays the example's scenes through the frame loop on typed steps, as a player would.</summary>
public class Jobs
{
    public Jobs()
    {
        UnityEngine.Random.InitState(7);
        Program.Start();
        Step("0.1 click:Play");
    }

    /// <summary>
    /// A non-null result from Program.Step fails the test, so every typed step must be accepted.
    /// </summary>
    static void Step(string line) => Assert.Null(Program.Step(line));

    /// <summary>Runs single frames until the condition holds.</summary>
    static void Until(Func<bool> done, float seconds = 20)
    {
        // The condition is checked before each frame, so one that already holds runs no frame. The
        // cap is seconds times 60 frames: 1200 for the default 20, and 6 for 0.1.
        for (int frame = 0; !done(); frame++)
        {
            Assert.True(frame < seconds * 60, "timed out");
            Step("0");
        }
    }

    static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
    static string Text(string name) => Get<Text>(name).text;
    static Controller Player => Get<Controller>("Player");
    static ScoreSystem Score => Get<ScoreSystem>("Score");
    /// <summary>
    /// A property, so each read searches the tag again and sees enemies spawned or destroyed since
    /// the last read.
    /// </summary>
    static GameObject[] Bad => GameObject.FindGameObjectsWithTag("Bad");

    static GameObject Make(GameObject prefab, float x, float y, float z) =>
        (GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(x, y, z), Quaternion.identity);

    static Enemy Spawn(int type, float x, float y, float z) => Make(Get<Wavespawn>("Spawner").ennemies[type], x, y, z).GetComponent<Enemy>();

    /// <summary>
    /// Keeps the given x, sets height 0.5 and gives speed along z only, so a positive speed sends
    /// the object toward larger z.
    /// </summary>
    static void Hurl(GameObject o, float x, float z, float speed)
    {
        o.transform.position = new Vector3(x, 0.5f, z);
        o.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, speed);
    }

    [Fact]
    public void TitlePlayStartsTheGameAndQuitEnds()
    {
        Assert.Equal(1, Engine.sceneIndex);
        Program.Start();
        Step("0.1 click:Quit");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void MovingFollowsTheCameraAndPauseTakesNoInput()
    {
        var player = GameObject.Find("Player").transform;
        var camera = GameObject.Find("Camera").transform;
        Step("1 Vertical=-1");
        Assert.InRange(player.position.z, -10.5f, -9.5f);
        Player.pause = true;
        Step("0.5 Vertical=1 Mouse_X=3");
        Assert.Equal(0, camera.eulerAngles.y);
        Assert.True(player.position.z < -10);
        Player.pause = false;
        Step("0.5 Mouse_X=3 Mouse_Y=1");
        Assert.Equal(new Vector3(-30, 90, 0), camera.eulerAngles);
        float z = player.position.z;
        // With the camera turned to yaw 90, Horizontal=-1 moves the player along positive z, by 4
        // to 6 units in half a second, which shows that movement follows the camera.
        Step("0.5 Horizontal=-1");
        Assert.InRange(player.position.z - z, 4, 6);
        Step("0.1 Jump");
        Assert.True(player.position.y > 1);
        Step("0.1 Fire2");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void GrabbedPropIsPulledSeeThroughAndThrown()
    {
        var crate = GameObject.Find("Crate");
        var renderer = crate.GetComponent<MeshRenderer>();
        var cursor = Get<Image>("Cursor");
        Assert.Equal(new Color(0, 1, 0, 0.8f), cursor.color);
        Assert.Equal(renderer.material.color, renderer.material.colors["_EmissionColor"]);
        Step("1 Fire1");
        Assert.InRange(crate.transform.position.z, 1.5f, 1.7f);
        Assert.Equal(new Color(1, 0, 0, 1), cursor.color);
        Assert.InRange(renderer.material.color.a, 0.37f, 0.42f);
        // A frame without Fire1 releases the crate: it gets the player's solid material back and
        // is thrown faster than 30 along z, with a sound.
        Step("0");
        Assert.Same(Player.solid, renderer.sharedMaterial);
        Assert.True(crate.GetComponent<Rigidbody>().velocity.z > 30);
        Assert.True(GameObject.Find("Camera").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void ReleasingBeyondReachOnlyDrops()
    {
        Step("0.1 Fire1");
        // Holding Fire1 while walking back for a second takes the player out of reach, so letting
        // go drops the crate below speed 10 with no sound.
        Step("1 Fire1 Vertical=-1");
        Step("0 Vertical=-1");
        Assert.True(GameObject.Find("Crate").GetComponent<Rigidbody>().velocity.magnitude < 10);
        Assert.False(GameObject.Find("Camera").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void ContactAndProjectilesHurtAndLifeRegrows()
    {
        var enemy = Spawn(0, 3, 0.5f, 0);
        // The chaser placed three units away reaches the player, and one contact takes exactly 2
        // life, from 20 to 18, with 0.7 of hitstun.
        Until(() => Player.life < 20);
        Assert.Equal((18f, 0.7f), (Player.life, Player.hitstun));
        UnityEngine.Object.Destroy(enemy.gameObject);
        Step("1");
        var feedback = Get<HeroFeedbackOnScreen>("Camera");
        float life = Player.life;
        // The hurt overlay scales lost life over a span of 15, so at 18 life it is (20 - 18) / 15
        // = 0.133.
        Assert.Equal((20 - life) / 15, feedback.intensity, 3);
        var material = (Material)typeof(HeroFeedbackOnScreen).GetField("material", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(feedback);
        Assert.Equal("Hidden/HeroHurt", material.shader.name);
        Assert.Equal(feedback.intensity, material.floats["_hurtIntensity"]);
        Step("3.5");
        Assert.InRange(Player.life - life, 0.95f, 1.05f);
        var shot = Make(Get<Wavespawn>("Spawner").ennemies[1].GetComponent<Enemy>().projectile, 0, 0, 0);
        Hurl(shot, GameObject.Find("Player").transform.position.x, -2, 10);
        life = Player.life;
        Step("0.5");
        Assert.InRange(life - Player.life, 0.8f, 0.9f);
        // Compared with == so that the engine's object equality decides whether the destroyed shot
        // counts as null.
        Assert.True(shot == null);
    }

    [Fact]
    public void DeathSavesStatisticsOnceFadesAndShowsGameOver()
    {
        Score.Score(50);
        Step("2.1");
        Player.life = 0;
        Step("0");
        Assert.False(Get<Text>("Score").enabled);
        // Score earned after death is not saved, so LastScore stays 50.
        Score.Score(70);
        Step("2.5");
        Assert.Equal(1, Engine.sceneIndex);
        Assert.Equal(50, PlayerPrefs.GetInt("LastScore"));
        Step("0.6");
        Assert.Equal(2, Engine.sceneIndex);
        // A Jump 0.5 seconds into the game-over scene does not leave it, while a Jump after a
        // further 0.6 seconds returns to scene 0.
        Step("0.5 Jump");
        Assert.Equal("Wave 0\nScore 50\nBest Chain 1\nBest Combo 50\n", Text("GameOver"));
        Step("0.6");
        Step("0 Jump");
        Assert.Equal(0, Engine.sceneIndex);
    }

    [Fact]
    public void ChasersComeShootersBackOffAndFireFlyersFly()
    {
        var chaser = Spawn(0, 4, 0.5f, 0);
        var shooter = Spawn(1, 0, 0.5f, -5);
        var flyer = Spawn(2, -4, 3, 0);
        var head = shooter.transform.GetChild(0).GetComponent<MeshRenderer>();
        Step("1");
        Assert.True(chaser.transform.position.x < 3.5f);
        Assert.True(shooter.transform.position.z < -5.5f);
        Assert.True(head.material.color.r > 0.5f);
        Assert.True(flyer.transform.position.y > 2);
        Step("1.1");
        var shot = GameObject.Find("Projectile(Clone)");
        Assert.NotNull(shot);
        Hurl(shot, 0, 1.5f, 5);
        Step("0.2");
        Assert.True(shot == null);
        Assert.Equal(20, Player.life);
    }

    [Fact]
    public void PropsAndStunnedEnemiesDealTheirSpeedAndCorpsesFadeOrBecomeProps()
    {
        // Spawning is switched off so that only the four placed enemies are in play, and corpse
        // and prop get 1 life so one hit kills them.
        Get<Wavespawn>("Spawner").enabled = false;
        var target = Spawn(0, 0, 0.5f, -8);
        var behind = Spawn(0, 0, 0.5f, -10);
        var corpse = Spawn(0, -6, 0.5f, -8);
        var prop = Spawn(0, 6, 0.5f, -8);
        corpse.life = prop.life = 1;
        Step("0");
        // A box moving at only 0.3 into the corpse leaves its life at 1, so a slow prop does no
        // damage.
        Hurl(GameObject.Find("Box"), -6, -7.1f, -0.3f);
        Step("0");
        Assert.Equal(1, corpse.life);
        Hurl(GameObject.Find("Barrel"), 0, -6, -20);
        Until(() => target.life < 40);
        // The score gains ten points per life point the target lost, to within one point.
        Assert.InRange((40 - target.life) * 10 - Score.score, 0, 1);
        Assert.True(target.hitstun >= 2);
        Until(() => behind.life < 40, 1);
        Hurl(target.gameObject, 0, -2, 5);
        Step("0.5");
        Assert.Equal(20, Player.life);

        Hurl(GameObject.Find("Box"), -6, -6, -20);
        Until(() => corpse.life < 0);
        Step("0");
        Assert.Equal(new Color(0.2f, 0.2f, 0.2f, 0.5f), corpse.GetComponent<MeshRenderer>().material.color);
        // With the permanent key at 1, the next enemy killed becomes a prop on the Props layer,
        // while the earlier corpse stays on Bad and is gone within 5 seconds.
        PlayerPrefs.SetInt("permanent", 1);
        Hurl(GameObject.Find("Crate"), 6, -6, -20);
        Until(() => prop.life < 0);
        Assert.Equal(LayerMask.NameToLayer("Bad"), corpse.gameObject.layer);
        Assert.Equal(LayerMask.NameToLayer("Props"), prop.gameObject.layer);
        Until(() => corpse == null, 5);
    }

    [Fact]
    public void ScoreMoneyAndComboShowOnTheHud()
    {
        Score.Score(35);
        Step("0.1");
        // Money is a tenth of the score, so 35 gives 3.5, shown as 3.
        Assert.Equal(("SCORE : 35", "Money : 3", "1 HIT COMBO : 35"), (Text("Score"), Text("Money"), Text("Combo")));
        Step("2.5");
        Assert.True(Get<Text>("Combo").color.a < 1);
        Assert.Equal((1, 35), (Score.bestChain, Score.bestCombo));
    }

    [Fact]
    public void ComboWindowIsNotExtendedAndTheWavePaysTheBestChain()
    {
        Score.Score(30);
        // The 25 does not extend the combo opened by the 30: after 1.5 + 0.6 = 2.1 seconds that
        // combo has closed, and the 100 starts a new one-hit combo.
        Step("1.5");
        Score.Score(25);
        Step("0.6");
        Score.Score(100);
        Step("0.1");
        Assert.Equal("1 HIT COMBO : 100", Text("Combo"));
        Step("2");
        Assert.Equal((2, 100), (Score.bestChain, Score.bestCombo));
        Score.waveEnd();
        // waveEnd adds the best chain to money, 155 / 10 = 15.5 plus 2, and clears the best chain
        // and the best combo.
        Assert.Equal((15.5f + 2, 0, 0), (Score.money, Score.bestChain, Score.bestCombo));
    }

    [Fact]
    public void WaveCountsDownSpawnsAndEnds()
    {
        Assert.Equal(("WAVE 1", "PREPARE FOR WAVE 1"), (Text("Wave"), Text("Counter")));
        Until(() => Text("Counter") == "3");
        Until(() => Get<AudioSource>("Counter").isPlaying);
        Until(() => Text("Counter") == "GO");
        Assert.Equal("action", Get<AudioSource>("Spawner").clip.name);
        Until(() => Bad.Length > 0);
        foreach (var bad in Bad)
            UnityEngine.Object.Destroy(bad);
        Step("0");
        // The last group falls while the combo from its hit is still open.
        Until(() => Bad.Length > 0);
        Score.Score(10);
        Until(() =>
        {
            foreach (var bad in Bad)
                UnityEngine.Object.Destroy(bad);
            return Text("Counter").StartsWith("WAVE 1 RESULT");
        });
        Step("0");
        // The result shows the wave's best chain 1 and combo 10, pays 10 / 10 + 1 = 2 money, saves
        // LastWave 1 and advances the label to wave 2.
        Assert.Equal("WAVE 1 RESULT\nBest Chain : 1\nBest Combo : 10", Text("Counter"));
        Assert.Equal((2f, 1, "WAVE 2"), (Score.money, PlayerPrefs.GetInt("LastWave"), Text("Wave")));
        Step("2");
        Assert.Equal((0, 0), (Score.bestChain, Score.bestCombo));
    }

    [Fact]
    public void ShopOpensWhenTheWaveCountReachesFourAndSells()
    {
        var seen = new List<string>();
        Until(() =>
        {
            foreach (var bad in Bad)
            {
                seen.Add(Text("Wave") + " " + bad.name);
                UnityEngine.Object.Destroy(bad);
            }
            return Text("Counter").StartsWith("Press TAB");
        }, 120);
        Step("5");
        Assert.Equal(("WAVE 4", "Press TAB to open the shop or F to launch the next wave"), (Text("Wave"), Text("Counter")));
        Assert.Contains("WAVE 3 Shooter(Clone)", seen);
        // Wave 1 sends only chasers, wave 2 sends no flyers, and wave 3 includes shooters.
        Assert.DoesNotContain(seen, s => s.StartsWith("WAVE 1") && s != "WAVE 1 Chaser(Clone)" || s == "WAVE 2 Flyer(Clone)");
        Assert.Equal("ambient", Get<AudioSource>("Spawner").clip.name);
        Score.money = 40;
        Step("0.1 Tab");
        Assert.Equal((true, CursorLockMode.None), (Player.pause, Cursor.lockState));
        Step("0.1 Escape");
        Step("0.1 F");
        Assert.Equal((1f, "Press TAB to open the shop or F to launch the next wave"), (Time.timeScale, Text("Counter")));
        var props = GameObject.FindGameObjectsWithTag("Prop").Length;
        var (prop, size, speed) = (Get<Skill>("Prop"), Get<Skill>("Size"), Get<Skill>("Speed"));
        Step("0 click:Prop click:Size");
        // Starting from 40 money, the prop and size purchases leave 15, add one Prop-tagged object
        // and raise the prices to 20 and 22.
        Assert.Equal((20, 22, 15f, props + 1), (prop.price, size.price, Score.money, GameObject.FindGameObjectsWithTag("Prop").Length));
        Assert.Equal(new Vector3(1.2f, 1.2f, 1.2f), GameObject.Find("Crate").transform.localScale);
        Step("0 click:Speed");
        Assert.Equal(10, Player.speed);
        Score.money = 100;
        Step("0 click:Speed");
        Step("0 click:Speed");
        Assert.Equal((15f, 70f, "Bought !"), (Player.speed, Score.money, speed.GetComponentInChildren<Text>().text));
        Step("0 click:Corpse");
        // Corpse costs 50, taking money from 70 to 20, and sets the permanent key to 1.
        Assert.Equal((20f, 1), (Score.money, PlayerPrefs.GetInt("permanent")));
        Step("0.1 Tab");
        Step("0.1 F");
        // Closing the shop and pressing F starts the next countdown within 6 frames.
        Until(() => Text("Counter") == "PREPARE FOR WAVE 4", 0.1f);
    }

    [Fact]
    public void EscapePausesAndResumes()
    {
        Step("0.1 Escape");
        // Escape stops time, pauses the player and frees the cursor, so a second of movement input
        // then leaves the position unchanged.
        Assert.Equal((0f, true, CursorLockMode.None), (Time.timeScale, Player.pause, Cursor.lockState));
        Assert.Equal("PAUSED", Text("PauseMenu"));
        var position = GameObject.Find("Player").transform.position;
        Step("1 Vertical=1");
        Assert.Equal(position, GameObject.Find("Player").transform.position);
        Step("0.1 Escape");
        Assert.Equal((1f, false), (Time.timeScale, Player.pause));
        Assert.Null(GameObject.Find("PauseMenu"));
    }
}
