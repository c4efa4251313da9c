/*
 * Provides the game's global audio. Init creates one persistent GameObject with 15 pooled
 * AudioSources for loops and one shared source for one-shots, maps every AudioClip under
 * Resources/Audio by name, and restores the mute flags from PlayerPrefs. One-shots play at once
 * through PlaySound, or are batched with QueueSound and flushed by PlayQueue. Loops take a pooled
 * channel in PlayLoop and return it when stopped, while FadeLoop moves their volume through one
 * coroutine per name. Music is the single loop named by currentMusic.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Pairs a pooled AudioSource with its logical volume, kept before masterVolume scaling so unmuting
/// can restore the intended level.
/// </summary>
public class SfxLoop {
    public AudioClip clip;
    public AudioSource source;
    public float volume;

    public SfxLoop(AudioSource source, float volume) {
        this.source = source;
        this.volume = volume;
    }
}

public class SfxCall {
    public AudioClip clip;
    public float volume;

    public SfxCall(AudioClip clip, float volume) {
        this.clip = clip;
        this.volume = volume;
    }
}

public class SoundManager : MonoBehaviour {
    public static SoundManager inst;
    private static bool initialised;
    /// <summary>
    /// True only while PlayMusic or StopMusic runs, which makes the shared loop methods check
    /// muteMusic instead of muteSfx.
    /// </summary>
    private static bool musicMethod;
    public static bool muteSfx, muteMusic;
    public static string currentMusic;
    public static GameObject go;
    public static Dictionary<string, SfxCall> queue;
    public static Dictionary<string, AudioClip> clipLookup;
    public static Dictionary<string, IEnumerator> fadingSounds;
    public static Dictionary<string, SfxLoop> playing;
    public static List<SfxLoop> freeChannels;
    public static AudioSource sfxChannel;
    /// <summary>
    /// Init gives 15 sources to the loop pool and the sixteenth to sfxChannel, so at most 15 loops,
    /// music included, can run at once.
    /// </summary>
    public const int TOTAL_CHANNELS = 16;
    /// <summary>
    /// Multiplies every volume applied to a source, so a loop at logical volume 1 plays at 0.5.
    /// </summary>
    public static float masterVolume = 0.5f;

    /// <summary>
    /// Runs once; later calls return immediately. Every other member depends on the collections and
    /// sources created here.
    /// </summary>
    public static void Init() {
        if (initialised)
            return;
        initialised = true;
        go = new GameObject("SoundManager");
        DontDestroyOnLoad(go);
        inst = go.AddComponent<SoundManager>();
        freeChannels = new List<SfxLoop>();
        for (int i = 0; i < TOTAL_CHANNELS - 1; i++) {
            freeChannels.Add(new SfxLoop(go.AddComponent<AudioSource>(), 0));
        }
        sfxChannel = go.AddComponent<AudioSource>();
        queue = new Dictionary<string, SfxCall>();
        playing = new Dictionary<string, SfxLoop>();
        clipLookup = new Dictionary<string, AudioClip>();
        fadingSounds = new Dictionary<string, IEnumerator>();
        AudioClip[] sfx = Resources.LoadAll<AudioClip>("Audio/");
        for (int i = 0; i < sfx.Length; i++) {
            clipLookup[sfx[i].name] = sfx[i];
        }
        currentMusic = string.Empty;
        muteSfx = PlayerPrefs.GetInt("muteSfx", 0) == 1;
        muteMusic = PlayerPrefs.GetInt("muteMusic", 0) == 1;
    }

    public static void UIButtonSound() {
        // Appends whatever Rng.GetInt1(3) returns to the name, so a menu-punch clip must exist for
        // every value it can give.
        PlaySound("menu-punch" + Rng.GetInt1(3), 1);
    }

    /// <summary>
    /// Checks mute before the lookup, so an unknown name throws KeyNotFoundException only when
    /// sound is on.
    /// </summary>
    public static void PlaySound(string name, float volume = 1) {
        if (!muteSfx)
            sfxChannel.PlayOneShot(clipLookup[name], volume * masterVolume);
    }

	/// <summary>
	/// Keeps only the loudest request per key until the next PlayQueue. Queuing hit at 0.5 and then
	/// at 0.8 keeps 0.8, and a later 0.8 does not replace it. With a group, different names compete
	/// for one slot and the loudest request's clip wins.
	/// </summary>
	public static void QueueSound(string name, float volume = 1, string group = "") {
		if (group == string.Empty) {
			if ((!queue.ContainsKey(name)) || (volume > queue[name].volume)) {
				queue[name] = new SfxCall(clipLookup[name], volume);
			}
		} else {
			if ((!queue.ContainsKey(group)) || (volume > queue[group].volume)) {
				queue[group] = new SfxCall(clipLookup[name], volume);
			}
		}
	}

	/// <summary>
	/// Clears the queue even when muted, so requests made while muted are dropped and never played
	/// later.
	/// </summary>
	public static void PlayQueue() {
        if (!muteSfx) {
            foreach (SfxCall call in queue.Values) {
                sfxChannel.PlayOneShot(call.clip, call.volume * masterVolume);
            }
        }
		queue.Clear();
	}

    /// <summary>
    /// With a nonzero fade, the old track fades to 0 while the new one fades up from 0 at the same
    /// step. With no fade, the old track stops and the new one starts at full logical volume.
    /// </summary>
    public static void PlayMusic(string name, float fade = 0, bool looping = true) {
        if (currentMusic == name) {
            return;
        }
        musicMethod = true;
        if (currentMusic != string.Empty) {
            if (fade != 0) {
                FadeLoop(currentMusic, 0, fade, looping);
            } else {
                StopLoop(currentMusic);
            }
        }
        if (fade != 0) {
            FadeLoop(name, 1, fade, looping);
        } else {
            PlayLoop(name, 1, 1, looping);
        }
        musicMethod = false;
        currentMusic = name;
    }

    public static void StopMusic(float fade = 0) {
        if (currentMusic == string.Empty) {
            return;
        }
        musicMethod = true;
        if (fade != 0) {
            FadeLoop(currentMusic, 0, fade);
        } else {
            StopLoop(currentMusic);
        }
        musicMethod = false;
        currentMusic = string.Empty;
    }

    /// <summary>
    /// speed is a volume step per frame, so going from 0 to 0.5 at 0.05 takes ten frames. The call
    /// returns unchanged when the source already sits at the scaled target or a fade toward the
    /// same target is running. A name that is not playing is started at 0 and faded up, but a
    /// request to fade it to 0 does nothing.
    /// </summary>
    public static void FadeLoop(string name, float target = 1, float speed = 0.05f, bool looping = true) {
        if (speed == 0) {
            return;
        }
        if (clipLookup.ContainsKey(name)) {
            if (playing.ContainsKey(name)) {
                SfxLoop loop = playing[name];
                float volume = loop.source.volume;
                if (volume == target * masterVolume || (loop.volume == target && fadingSounds.ContainsKey(name))) {
                    return;
                }
                // A downward fade makes speed negative. Fading to 0 while muted stops the loop and
                // frees its channel, since nothing is audible to fade.
                if (volume > target) {
                    speed *= -1;
                    if (target == 0) {
                        if (musicMethod) {
                            if (muteMusic) {
                                StopLoop(name);
                                return;
                            }
                        } else {
                            if (muteSfx) {
                                StopLoop(name);
                                return;
                            }
                        }
                    }
                }
            } else {
                if (target == 0) {
                    return;
                }
                PlayLoop(name, 0, 1, looping);
            }
            // The target is recorded before the mute check, so a later unmute plays at the level
            // the fade was heading for. While muted, no coroutine starts.
            playing[name].volume = target;
            if (musicMethod) {
                if (muteMusic) {
                    return;
                }
            } else {
                if (muteSfx) {
                    return;
                }
            }
            if (fadingSounds.ContainsKey(name)) {
                inst.StopCoroutine(fadingSounds[name]);
            }
            fadingSounds[name] = inst.FadeLoopCoroutine(name, speed, target);
            inst.StartCoroutine(fadingSounds[name]);
        }
    }

    /// <summary>
    /// Steps the volume each frame until it reaches the scaled target, then snaps to it exactly. A
    /// fade that ends at 0 stops the loop and returns its channel to the pool.
    /// </summary>
    public IEnumerator FadeLoopCoroutine(string name, float speed, float target) {
        target *= masterVolume;
        AudioSource source = playing[name].source;
        if (speed > 0) {
            while (source.volume < target) {
                source.volume += speed;
                yield return null;
            }
            source.volume = target;
        } else {
            while (source.volume > target) {
                source.volume += speed;
                yield return null;
            }
            source.volume = target;
            if (target == 0) {
                StopSfxLoop(name);
            }
        }
        fadingSounds.Remove(name);
    }

    /// <summary>
    /// Takes the first free channel, or logs and returns when none is left. The loop is registered
    /// even while muted, without calling Play, so unmuting can start it later.
    /// </summary>
    public static void PlayLoop(string name, float volume = 1, float pitch = 1, bool looping = true) {
        if (clipLookup.ContainsKey(name)) {
            if (freeChannels.Count == 0) {
                Debug.Log("ran out of sound channels for:" + name);
                return;
            }
            AudioClip clip = clipLookup[name];
            SfxLoop loop = freeChannels[0];
            freeChannels.RemoveAt(0);
            loop.source.clip = clip;
            loop.source.volume = volume * masterVolume;
            loop.source.pitch = pitch;
            loop.source.loop = looping;
            loop.volume = volume;
            
            if (musicMethod) {
                if (!muteMusic) {
                    loop.source.Play();
                }
            } else {
                if (!muteSfx) {
                    loop.source.Play();
                }
            }
            playing[name] = loop;
        }
    }

    private static void StopSfxLoop(string name) {
        SfxLoop loop = playing[name];
        playing.Remove(name);
        loop.source.Stop();
        freeChannels.Add(loop);
    }

    /// <summary>
    /// Also stops any running fade, which would otherwise keep changing a source that is back in
    /// the pool.
    /// </summary>
    public static void StopLoop(string name) {
        if (playing.ContainsKey(name)) {
            StopSfxLoop(name);
            if (fadingSounds.ContainsKey(name)) {
                inst.StopCoroutine(fadingSounds[name]);
                fadingSounds.Remove(name);
            }
        }
    }

    /// <summary>
    /// Muting stops the track but keeps it in playing and currentMusic. Unmuting restores its
    /// volume from the logical value and calls Play, which restarts the clip from the beginning.
    /// </summary>
    public static void ToggleMusic() {
        muteMusic = !muteMusic;
        if (currentMusic != string.Empty) {
            SfxLoop loop = playing[currentMusic];
            if (muteMusic) {
                if (fadingSounds.ContainsKey(currentMusic)) {
                    inst.StopCoroutine(fadingSounds[currentMusic]);
                    fadingSounds.Remove(currentMusic);
                }
                loop.source.Stop();
            } else {
                loop.source.volume = loop.volume * masterVolume;
                loop.source.Play();
            }
        }
        PlayerPrefs.SetInt("muteMusic", muteMusic ? 1 : 0);
    }

    public static void ToggleSFX() {
        muteSfx = !muteSfx;
        // Keys are copied first because StopLoop removes entries while the loop runs. Loops whose
        // logical volume is 0, such as ones fading out, are released; the rest are stopped but
        // kept so they can restart. The music loop is skipped.
        if (muteSfx) {
            if (playing.Keys.Count > 0) {
                List<string> keys = new List<string>(playing.Keys);
                foreach (string key in keys) {
                    if (currentMusic != key) {
                        if (playing[key].volume == 0) {
                            StopLoop(key);
                        } else {
                            if (fadingSounds.ContainsKey(key)) {
                                inst.StopCoroutine(fadingSounds[key]);
                                fadingSounds.Remove(key);
                            }
                            playing[key].source.Stop();
                        }
                    }
                }
            }
        } else {
            if (playing.Keys.Count > 0) {
                List<string> keys = new List<string>(playing.Keys);
                foreach (string key in keys) {
                    if (currentMusic != key) {
                        SfxLoop loop = playing[key];
                        loop.source.volume = loop.volume * masterVolume;
                        loop.source.Play();
                    }
                }
            }
        }
        PlayerPrefs.SetInt("muteSfx", muteSfx ? 1 : 0);
    }
}
