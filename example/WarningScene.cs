/*
 * Builds the warning scene in code: first the managers that live across scenes, then the camera,
 * the two warning buttons and the two dither effects. Audio is wired only after Setup has been
 * given its three mixer groups, so the music source can be routed to MusicMix. Each sound effect
 * and music entry then gets a blank clip under its own name. The enemy list is made from DataList
 * entries, each a JSON string that Asset turns into an Enemy.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The first scene: the warning, and the objects that live across scenes
/// </summary>
public static class WarningScene
{
    public static void Build()
    {
        Setup(Go("Settings", null).AddComponent<Settings>());
        Setup(Go("GameManager", null).AddComponent<GameManager>());

        AudioMixer mixer = Blank<AudioMixer>("Mixer");
        AudioManager audio = Go("AudioManager", null).AddComponent<AudioManager>();
        Go("Music", audio.transform, typeof(AudioSource));
        Setup(audio, new
        {
            MasterMix = new AudioMixerGroup { name = "Master", audioMixer = mixer },
            SoundMix = new AudioMixerGroup { name = "Sound", audioMixer = mixer },
            MusicMix = new AudioMixerGroup { name = "Music", audioMixer = mixer }
        });
        // Routes the AudioSource of the first child, the Music object added above, to MusicMix, so
        // this must come after the Setup call that fills MusicMix.
        audio.transform.GetChild(0).GetComponent<AudioSource>().outputAudioMixerGroup = audio.MusicMix;
        // Each entry of the manager's sfxs and music arrays gets a blank clip named after that
        // entry.
        foreach (SFX sfx in Get<SFX[]>(audio, "sfxs")) sfx.clip = Blank<AudioClip>(sfx.name);
        foreach (Music music in Get<Music[]>(audio, "music")) music.clip = Blank<AudioClip>(music.name);

        Setup(Go("SceneLoader", null).AddComponent<SceneLoader>());
        CanvasGroup curtains = Ui<CanvasGroup>("UICurtains", null);
        Setup(curtains.gameObject.AddComponent<UICurtains>(), new { _curtains = curtains });
        Setup(Go("ShopManager", null).AddComponent<ShopManager>());
        Setup(Go("SkillManager", null).AddComponent<SkillManager>());

        // The order of DataList is the order of Enemies, and the custom night screen builds its
        // profiles in that order.
        Enemy[] enemies = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(DataList("Enemies"), Asset<Enemy>));
        Setup(Go("EnemyDataHolder", null).AddComponent<EnemyDataHolder>(), new { Enemies = enemies });

        Camera();
        WarningManager warning = Go("WarningManager", null).AddComponent<WarningManager>();
        Button("Continue", null, warning.GotoMenu);
        Button("DontShowAgain", null, warning.DontShowAgain);
        // One WarningDither component type serves both the text image and its outline, and
        // ditherType tells each instance which one it sits on.
        Setup(Ui<Image>("WarningText", null).gameObject.AddComponent<WarningDither>(), new { ditherType = DitherType.Image });
        Setup(Ui<Outline>("WarningOutline", null).gameObject.AddComponent<WarningDither>(), new { ditherType = DitherType.Outline });
    }

    /// <summary>A ScriptableObject asset with its values from JSON and a blank icon.</summary>
    public static T Asset<T>(string json) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        // FromJsonOverwrite fills only the fields present in the JSON, so any others keep the
        // defaults of the new instance.
        JsonUtility.FromJsonOverwrite(json, asset);
        // The asset name is read from its Name field after loading, so the JSON must carry Name.
        asset.name = Get<string>(asset, "Name");
        // Powerup keeps its sprite in PickupIcon and every other asset type keeps it in Icon;
        // either way the blank sprite takes the asset's name.
        Set(asset, asset is Powerup ? "PickupIcon" : "Icon", Blank<Sprite>(asset.name));
        return asset;
    }

    public static Camera Camera()
    {
        GameObject go = Go("Main Camera", null, typeof(Camera));
        // The MainCamera tag is what Camera.main looks up.
        go.tag = "MainCamera";
        // A z of -10 puts the camera in front of objects at z 0, which then lie ahead of it.
        go.transform.position = new Vector3(0, 0, -10);
        return go.GetComponent<Camera>();
    }
}
