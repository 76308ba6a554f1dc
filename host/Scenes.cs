/*
 * Builds every scene in code. GameHost installs Build as the engine's scene builder, and for each
 * level Build adds the managers first and then that level's own objects. Small helpers make named,
 * tagged objects at local positions, register prefabs through Engine.Prefab, and add UI components
 * or audio sources whose clips have only a name and a length. Play wires the camera's spawner, net
 * layouter, music and cloud scripts to prefabs and marker objects; the tutorial (level 1) differs
 * from the game (level 2) in the spawner flag, the score texts and the pointer objects.
 * SetUpPlayGames is separate from Build, so reported scores survive scene loads.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The five scenes as their Unity scenes would hold them, in the build order the scripts load:
/// 0 menu, 1 tutorial, 2 game, 3 custom sfx options, 4 volume options. Art is blank: sprites are
/// plain renderers, clips only have a length.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The board and achievement ids must match the ones the game's scripts report against. With
    /// the in-memory service, reporting to an id not registered here calls back false.
    /// </summary>
    public const string LEADERBOARD = "LEADERBOARD_ID_TOP_10_LOWEST_TIME";
    public static readonly string[] Achievements = {
        "ACHIEVEMENT_ID_FIRST_TRY", "ACHIEVEMENT_ID_PERFECT_LEVEL_HIGH_SCORE", "ACHIEVEMENT_ID_TOP_LEADER",
        "ACHIEVEMENT_ID_PROFESSIONAL_DESIGNER", "ACHIEVEMENT_ID_WOW_4_SFX_RECORDING" };

    /// <summary>Play Games as its console is set up: the board (lower time first) and the achievements.</summary>
    public static void SetUpPlayGames()
    {
        // True marks the board as lower-is-better, so after reports of 42 and then 50 the board
        // keeps 42.
        PlayGamesPlatform.SetUpService(new Dictionary<string, bool> { { LEADERBOARD, true } }, Achievements);
    }

    public static void Build(int level)
    {
        // Runs for every level, before the level's own objects, so each scene gets a new loader
        // holding the five manager prefabs.
        Managers();
        // A level outside 0 to 4 gets only the managers.
        switch (level)
        {
            case 0: Menu(); break;
            case 1: Play(true); break;
            case 2: Play(false); break;
            case 3: CustomSfx(); break;
            case 4: Volume(); break;
        }
    }

    /// <summary>
    /// The parent is set before localPosition, so x and y are relative to the parent. For example,
    /// SharkNose at -0.6 sits 0.6 units left of the shark's pivot.
    /// </summary>
    static GameObject Obj(string name, float x = 0, float y = 0, string tag = "Untagged", GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        if (parent != null)
            go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static T Prefab<T>(string name, string tag = "Untagged") where T : Component, new()
    {
        return Engine.Prefab(Obj(name, 0, 0, tag)).AddComponent<T>();
    }

    static AudioSource Audio(GameObject go, string clip, float length)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = new AudioClip(clip, length);
        return source;
    }

    static T UI<T>(string name, GameObject parent = null) where T : Component, new()
    {
        return Obj(name, 0, 0, "Untagged", parent).AddComponent<T>();
    }

    static void Managers()
    {
        BannerManagerLoader loader = Obj("BannerManagerLoader").AddComponent<BannerManagerLoader>();
        loader.addManager = Prefab<AddManager>("AddManager").gameObject;
        loader.fileManager = Prefab<IniFileManager>("IniFileManager").gameObject;
        loader.scoreManager = Prefab<ScoreManager>("ScoreManager").gameObject;
        loader.leaderBoardManager = Prefab<LeaderBoardManager>("LeaderBoardManager").gameObject;
        loader.toastManager = Prefab<ToastManager>("ToastManager").gameObject;
    }

    static GameObject Camera()
    {
        GameObject cam = Obj("MainCamera", 0, 0, "MainCamera");
        // Program's Put uses only x and y, so this z of -10 does not change what DrawScreen shows.
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();
        return cam;
    }

    static void Menu()
    {
        Camera();
        Obj("Menu").AddComponent<OpenSceneManager>();
        GameObject loadImage = UI<Image>("LoadImage").gameObject;
        UI<Text>("ImageText", loadImage);
        UI<Text>("Text", Obj("LoginLogoutBtn"));
        // The decor patrols between the two points at x -6 and 6 on y -4. Because it carries a
        // SimpleAnimControl, DrawScreen draws it as '*'.
        GameObject decor = Obj("Decor", -6, -4);
        decor.AddComponent<Animator>();
        decor.AddComponent<Rigidbody2D>();
        decor.AddComponent<SpriteRenderer>();
        SimpleAnimControl patrol = decor.AddComponent<SimpleAnimControl>();
        patrol.AnimState = 1;
        patrol.DoPatrol = true;
        patrol.MoveTime = 1f;
        patrol.PatrolPoints = new[] { Obj("PatrolLeft", -6, -4), Obj("PatrolRight", 6, -4) };
    }

    static void Play(bool intro)
    {
        GameObject cam = Camera();
        // Every script for a play scene sits on the camera object. Each script's fields are filled
        // below, before the frame that follows the build.
        SharkSapwner spawner = cam.AddComponent<SharkSapwner>();
        NetLayouter net = cam.AddComponent<NetLayouter>();
        cam.AddComponent<PauseMeni>();
        BGMusicPlayer music = cam.AddComponent<BGMusicPlayer>();
        BGGraphicsManager graphics = cam.AddComponent<BGGraphicsManager>();

        music.AudioSrc = Audio(cam, "music_1", 60f);
        // Clips[0] is the very clip already on AudioSrc, and the second track is a separate clip.
        music.Clips = new[] { music.AudioSrc.clip, new AudioClip("music_2", 60f) };

        // At x -10 and 10, both cloud points lie beyond the view's half width of 8.35.
        graphics.StartPoint = Obj("CloudStart", -10, 4.5f);
        graphics.EndPoint = Obj("CloudEnd", 10, 4.5f);
        for (int i = 0; i < 3; i++)
        {
            // The Clouds tag is what makes DrawScreen draw these as '~'.
            Rigidbody2D cloud = Prefab<Rigidbody2D>("Cloud" + (i + 1), "Clouds");
            cloud.gameObject.AddComponent<SpriteRenderer>();
            graphics.Clouds[i] = cloud.gameObject;
        }

        spawner.IsIntroScene = intro;
        spawner.Player = PlayerPrefab();
        spawner.Fly = FlyPrefab();
        spawner.Shark = SharkPrefab();
        spawner.PlayerStartPos = Obj("StartPoint", 0, -3);
        spawner.FlyPilars = new[] { Obj("FlyUpLeft", -5, 3), Obj("FlyDownRight", 5, -3) };
        // The four edge midpoints come first, then the four corners. At x ±9.5 and y ±5.8, all of
        // them lie just outside the 16.7 x 10 view.
        spawner.SpawnPositions = new[] {
            Obj("SpawnLeft", -9.5f, 0), Obj("SpawnTop", 0, 5.8f), Obj("SpawnRight", 9.5f, 0), Obj("SpawnBottom", 0, -5.8f),
            Obj("SpawnUL", -9.5f, 5.8f), Obj("SpawnUR", 9.5f, 5.8f), Obj("SpawnDR", 9.5f, -5.8f), Obj("SpawnDL", -9.5f, -5.8f) };

        net.NetSeg = SegmentPrefab("NetSeg", 1f);
        // 1.4142 is the diagonal of a unit square, so a diagonal segment spans one grid cell
        // corner to corner. The net is spread from (-5, 3) to (5, -3).
        net.NetSegDiag = SegmentPrefab("NetSegDiag", 1.4142f);
        net.SegLength = 1;
        net.LevelNumber = 3;
        net.LevelSpearation = 1;
        net.StartPoint = Obj("NetTopLeft", -5, 3);
        net.EndPoint = Obj("NetBottomRight", 5, -3);
        net.NetCollec = Obj("NetCollection");

        // The view is 16.7 x 10 units; the markers sit just inside its edges and corners.
        Marker("LeftMarker", -8f, 0, 0.4f, 8.4f);
        Marker("RightMarker", 8f, 0, 0.4f, 8.4f);
        Marker("UpMarker", 0, 4.8f, 15f, 0.4f);
        Marker("DownMarker", 0, -4.8f, 15f, 0.4f);
        Marker("DLMarker", -8f, -4.8f, 0.8f, 0.8f);
        Marker("DRMarker", 8f, -4.8f, 0.8f, 0.8f);
        Marker("ULMarker", -8f, 4.8f, 0.8f, 0.8f);
        Marker("URMarker", 8f, 4.8f, 0.8f, 0.8f);
        // Tagged EndOfGame, this 40 x 2 box lies below the view's bottom edge at y -5 and is wide
        // enough to cover the whole spawn spread.
        Obj("EndOfGame", 0, -7f, "EndOfGame").AddComponent<BoxCollider2D>().size = new Vector2(40f, 2f);

        UI<Text>("GameOverTxt");
        // The tutorial has only the game-over text. The time, net and rank texts exist only in the
        // game scene.
        if (!intro)
        {
            UI<Text>("TimeTxt");
            UI<Text>("NetTxt");
            UI<Text>("RankTxt");
        }
        // The Image and the UIBarScript share one object, because UIBarScript fills the Image
        // found on its own object.
        UI<Image>("EnergyBar").gameObject.AddComponent<UIBarScript>();
        UI<ParticleSystem>("EnergyBarParticle");
        UI<ParticleSystem>("NetTextParticle");
        UI<Canvas>("PauseMeni");
        // The pointer objects exist only in the tutorial scene.
        if (intro)
        {
            Obj("Pointer", -2f, -2.45f);
            Obj("EnergyPointer", -6f, 4f);
            Obj("LPointer", -7f, 0);
            Obj("RPointer", 7f, 0);
            Obj("UPointer", 0, 3.65f);
            Obj("DPointer", 0, -4f);
        }
    }

    static void Marker(string name, float x, float y, float width, float height)
    {
        // Every edge and corner marker is tagged EndOfScene, unlike the EndOfGame box below the
        // view.
        Obj(name, x, y, "EndOfScene").AddComponent<BoxCollider2D>().size = new Vector2(width, height);
    }

    /// <summary>A strand runs from its pivot along its local -y; two children carry its effects.</summary>
    static RopeSegment SegmentPrefab(string name, float length)
    {
        RopeSegment seg = Prefab<RopeSegment>(name);
        seg.gameObject.AddComponent<SpriteRenderer>();
        BoxCollider2D box = seg.gameObject.AddComponent<BoxCollider2D>();
        // The offset of -length/2 centres the box halfway down, so it spans from the pivot to
        // length below it; for length 1 the centre is (0, -0.5). DrawScreen reads size.y back as
        // the strand's length.
        box.size = new Vector2(0.1f, length);
        box.offset = new Vector2(0, -length / 2);
        Obj("Glow", 0, 0, "Untagged", seg.gameObject).AddComponent<ParticleSystem>();
        Obj("Sparks", 0, 0, "Untagged", seg.gameObject).AddComponent<ParticleSystem>();
        Engine.Prefab(seg.gameObject);
        return seg;
    }

    /// <summary>What the spider and the sharks both carry; returns their own AudioSource.</summary>
    static AudioSource Creature(GameObject go, float radius)
    {
        go.AddComponent<Rigidbody2D>();
        // The spider passes 0.25 and the shark 0.4 for the body collider's radius.
        go.AddComponent<CircleCollider2D>().radius = radius;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        // The AudioSource is added last and returned, so each caller can store it as its
        // sound-effect source.
        return go.AddComponent<AudioSource>();
    }

    static PlayerControl PlayerPrefab()
    {
        PlayerControl player = Prefab<PlayerControl>("Player", "Player");
        GameObject go = player.gameObject;
        player.PlayerSfxAudioSource = Creature(go, 0.25f);
        player.PlayerSfxNetSound = new AudioClip("spider_net", 0.3f);
        player.PlayerSfxFlySound = new AudioClip("spider_jump", 0.4f);
        player.PlayerSfxHitSound = new AudioClip("spider_hit", 0.5f);
        Obj("PlayerParticle", 0, 0, "Untagged", go).AddComponent<ParticleSystem>();
        Engine.Prefab(go);
        return player;
    }

    static FlyScript FlyPrefab()
    {
        FlyScript fly = Prefab<FlyScript>("Fly", "Fly");
        fly.gameObject.AddComponent<SpriteRenderer>();
        fly.gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
        return fly;
    }

    static SharkAI SharkPrefab()
    {
        SharkAI shark = Prefab<SharkAI>("Shark", "Shark");
        GameObject go = shark.gameObject;
        shark.SharkSfxAudioSource = Creature(go, 0.4f);
        shark.SharkSfxAttack = new AudioClip("shark_attack", 0.6f);
        shark.SharkSfxGrowl_1 = new AudioClip("shark_growl_1", 0.8f);
        shark.SharkSfxGrowl_2 = new AudioClip("shark_growl_2", 0.8f);
        // The sprite faces left; the nose leads.
        Obj("SharkNose", -0.6f, 0, "SharkNose", go).AddComponent<CircleCollider2D>().radius = 0.3f;
        Engine.Prefab(go);
        return shark;
    }

    static Slider Bar(string name, float value, Action<float> onChange)
    {
        Slider slider = UI<Slider>(name);
        slider.value = value;
        // The listeners in this file ignore the new value and call a save method on the options
        // script.
        slider.onValueChanged.AddListener(onChange);
        return slider;
    }

    static void CustomSfx()
    {
        Camera();
        SfxOptionsSceneManager options = Obj("Options").AddComponent<SfxOptionsSceneManager>();
        Bar("customDefaultBar", 1f, v => options.saveCustomDefaultBar());
        string[] names = { "SpiderMoveSfx", "SpiderHitSfx", "SharkAttackSfx", "SharkGrowlSfx" };
        // The names and files arrays are parallel: entry i of one pairs with entry i of the other,
        // so both must keep the same length and order.
        string[] files = { "spiderSFX_move.3gp", "spiderSFX_hit.3gp", "sharkSFX_attack.3gp", "sharkSFX_grawl.3gp" };
        for (int i = 0; i < names.Length; i++)
            Obj(names[i]).AddComponent<SfxRecorderWrapper>().FileName = files[i];
    }

    static void Volume()
    {
        Camera();
        GameObject go = Obj("Options");
        SfxOptionsSceneManager options = go.AddComponent<SfxOptionsSceneManager>();
        // Each sample clip lasts 1 s, and both clips play through sources on the same Options
        // object.
        options.SfxSource = Audio(go, "sfx_sample", 1f);
        options.MusicSource = Audio(go, "music_sample", 1f);
        // The starting value of 0.7 matches IniFileManager's default volume, just as 1 for
        // customDefaultBar matches its default ratio.
        Bar("sfxVolumeBar", 0.7f, v => options.saveSfxBar());
        Bar("musicVolumeBar", 0.7f, v => options.saveMusicBar());
    }
}
