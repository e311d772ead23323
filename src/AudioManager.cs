/*
 * Builds one AudioSource per configured sound effect, routes each to the sound mixer group, and
 * plays effects and a single music track by name. Volume settings are applied to the mixers once
 * in Start and again whenever a setting's OnChange fires. Each of these paths converts the
 * setting's linear value to decibels with 20·log10. Music runs on one shared AudioSource, and
 * _currentSong stops the same track from restarting until a stop or a finished fade clears it.
 */
using UnityEngine;
using UnityEngine.Audio;
using DG.Tweening;

public class AudioManager : Singleton<AudioManager>
{
    public AudioMixerGroup MasterMix;
    public AudioMixerGroup SoundMix;
    public AudioMixerGroup MusicMix;

    [SerializeField] 
    private SFX[] sfxs;
    [SerializeField] 
    private Music[] music;

    /// <summary>
    /// Set false when a fade begins and true when its tween completes, so callers can poll it to
    /// wait for the fade to end.
    /// </summary>
    [HideInInspector] 
    public bool finishedFading = false;
    
    [HideInInspector] 
    public AudioSource musicPlayer = null;

    private Settings _settings;

    private string _currentSong;

    /// <summary>
    /// Subscribes here and lets Start push the current values, because OnChange only covers later
    /// changes.
    /// </summary>
    protected override void Init() {
        GenerateSounds();

        //Set volume for mixers
        _settings = Singleton<Settings>.Instance;
        _settings.GetSetting(Setting.SettingType.MasterVolume).OnChange += OnMasterChange;
        _settings.GetSetting(Setting.SettingType.SoundVolume).OnChange += OnSFXChange;
        _settings.GetSetting(Setting.SettingType.MusicVolume).OnChange += OnMusicChange;
    }

    private void Start() {
        // A linear value of 1 gives 0 dB, and 0.5 gives about -6 dB (log10(0.5) ≈ -0.301, times
        // 20).
        MasterMix.audioMixer.SetFloat("MasterVol", Mathf.Log10(_settings.GetSetting(Setting.SettingType.MasterVolume).FloatingPoint) * 20);
        SoundMix.audioMixer.SetFloat("SoundVol", Mathf.Log10(_settings.GetSetting(Setting.SettingType.SoundVolume).FloatingPoint) * 20);
        MusicMix.audioMixer.SetFloat("MusicVol", Mathf.Log10(_settings.GetSetting(Setting.SettingType.MusicVolume).FloatingPoint) * 20);
    }

    private void GenerateSounds() {
        for (int i = 0; i < sfxs.Length; i++) {
            // The index in the name keeps objects apart when two entries share a name.
            GameObject g = new GameObject("Sound_" + i + "_" + sfxs[i].name);
            sfxs[i].SetSource(g.AddComponent<AudioSource>(), SoundMix);
            g.transform.SetParent(transform);
        }
        
        //Music will get played on the child object
        musicPlayer = transform.GetChild(0).GetComponent<AudioSource>();
    }

    public void PlaySFX(string _name) {
        // Only the first entry with a matching name is played; later duplicates are never reached.
        for (int i = 0; i < sfxs.Length; i++) {
            if (sfxs[i].name == _name) {
                sfxs[i].Play();
                return;
            }
        }

        Debug.LogWarning("No sound with name: " + _name + " found.");
    }

    public void StopSFX(string _name) {
        for (int i = 0; i < sfxs.Length; i++) {
            if (sfxs[i].name == _name) {
                sfxs[i].Stop();
                return;
            }
        }

        Debug.LogWarning("No sound with name: " + _name + " found.");
    }

    public void PlayMusic(string _name, float volume = 1f) {
        // A request for the current song returns before touching volume, so it neither restarts
        // the track nor applies the new volume.
        if (_name == _currentSong) { return; }

        for (int i = 0; i < music.Length; i++) {
            if (music[i].name == _name) {
                musicPlayer.Stop();
                musicPlayer.clip = music[i].clip;
                musicPlayer.volume = volume;
                _currentSong = _name;
                musicPlayer.Play();
                return;
            }
        }

        Debug.LogWarning("No music file with name: " + _name + " found.");
    }

    public void StopMusic(string _name) {
        if (!musicPlayer.isPlaying) { return; }

        musicPlayer.Stop();
        _currentSong = string.Empty;
    }

    public void FadeOutMusic(float duration) {
        finishedFading = false;
        // Tweens the music source's volume down to 0 but leaves the clip playing; PlayMusic later
        // sets volume from its argument again.
        DOTween.To(() => musicPlayer.volume, x => musicPlayer.volume = x, 0, duration)
            .OnComplete(() => CompleteMusicFade());
    }

    private void CompleteMusicFade() {
        finishedFading = true;
        // Clearing the name lets PlayMusic start the same song again after the fade.
        _currentSong = string.Empty;
    }

    private void OnMasterChange(){
        MasterMix.audioMixer.SetFloat("MasterVol", Mathf.Log10(_settings.GetSetting(Setting.SettingType.MasterVolume).FloatingPoint) * 20);
    }

    private void OnSFXChange(){
        SoundMix.audioMixer.SetFloat("SoundVol", Mathf.Log10(_settings.GetSetting(Setting.SettingType.SoundVolume).FloatingPoint) * 20);
    }

    private void OnMusicChange(){
        MusicMix.audioMixer.SetFloat("MusicVol", Mathf.Log10(_settings.GetSetting(Setting.SettingType.MusicVolume).FloatingPoint) * 20);
    }
}
