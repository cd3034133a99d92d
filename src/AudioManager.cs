/*
 * Plays the game's sound effects and cross-fades layered background music to match the water level
 * under the camera. Effect methods share three AudioSources and each checks the player's sound
 * setting first, so a new clip on a shared source replaces the one playing. Each Update counts
 * down the rain loop and advances any running fade. Once a second it also maps the water rank of
 * the tile under the camera to a music layer. SetMixerGroupLayer only starts a fade, which Update
 * then carries out over TotalFadeTime seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AudioManager : Singleton<AudioManager>
{
    public AudioClip ButtonSound;
    public AudioClip RainSound;
    public AudioClip HumanSound;
    public AudioClip HumanDrop;
    public AudioClip HotelSound;
    public AudioClip MeteorSound;
    public AudioClip CameraSound;
    public AudioClip PlantSound;
    public AudioClip ShipSound;
    public AudioClip WindmillSound;
    public AudioClip WindmillLevelUpSound;
    public AudioClip PurchaseSound;
    public AudioClip AnimalSound;
    public AudioClip ApeSound;

    public AudioSource EffectSoundSource;
    public AudioSource LongEffectSoundSource;
    public AudioSource ButtonSoundSource;

    private bool isRaining = false;
    /// <summary>
    /// Rain stays looped while this is above zero; each PlayRainSoundEffect call sets it back to 3
    /// seconds.
    /// </summary>
    private float rainingTimer = 0f;

    public List<AudioSource> BackgroundSources;

    /// <summary>
    /// Seconds left in the current fade; SetMixerGroupLayer sets it to TotalFadeTime and Update
    /// counts it down to 0.
    /// </summary>
    public float FadeTimer;
    public int TargetLayer = 1;
    /// <summary>
    /// Layers are 1-based: layer n plays through BackgroundSources[n - 1].
    /// </summary>
    public int CurrentLayer = 1;

    public float MaxVolume = 0.4f;
    public float TotalFadeTime = 1.5f;

    public bool LayerDetect = false;
    public float LayerDetectTimer = 0;


    void Start()
    {
        // FindObjectsOfTypeAll also returns inactive buttons, so buttons on hidden panels get the
        // click sound too; buttons created after Start get no listener here.
        Button[] buttons = Resources.FindObjectsOfTypeAll<Button>();

        foreach (Button button in buttons)
        {
            button.onClick.AddListener(() =>
            {
                PlayButtonSoundEffect();
            });
        }
    }


    void Update()
    {
        if (rainingTimer > 0)
        {
            rainingTimer -= Time.deltaTime;
        }
        else
        {
            // When the rain timer runs out the loop is switched off, so the current rain clip
            // finishes on its own instead of being cut.
            LongEffectSoundSource.loop = false;
        }

        // Keeps this object's z equal to its y every frame.
        var pos = transform.position;
        pos.z = pos.y;
        transform.position = pos;

        if (FadeTimer > 0)
        {
            FadeTimer -= Time.deltaTime;
            if (FadeTimer < 0)
                FadeTimer = 0;
            // With TotalFadeTime 1.5 and FadeTimer at 0.75, both ratios are 0.5, and MaxVolume 0.4
            // gives 0.2: the current layer is raised to at least 0.2 and every other layer is
            // lowered to at most 0.2. Max and Min keep a fade that starts mid-way from pushing any
            // source the wrong way.
            for (int i = 1; i <= BackgroundSources.Count; i++)
            {
                float currentRatio = FadeTimer / TotalFadeTime;
                float targetRatio = 1 - currentRatio;
                if (i == CurrentLayer)
                    BackgroundSources[i - 1].volume = Mathf.Max(targetRatio * MaxVolume, BackgroundSources[i - 1].volume);
                else
                    BackgroundSources[i - 1].volume = Mathf.Min(currentRatio * MaxVolume, BackgroundSources[i - 1].volume);
            }
        }


        LayerDetectTimer += Time.deltaTime;
        if (LayerDetectTimer > 1f)
        {
            LayerDetectTimer = 0f;

            // Camera x and y are divided by fixed factors and truncated to get the coordinate for
            // GetTileByCoordinate; if there is no tile there, rank stays 0 and layer 1 is chosen.
            int CoorX = (int)(Camera.main.transform.position.x / 1.49f);
            int CoorY = (int)(Camera.main.transform.position.y / 1.71f);

            var tile = Player.Instance.GetTileByCoordinate(CoorX, CoorY);
            int rank = 0;
            if (tile != null)
            {
                rank = tile._CurrentWaterRank;
            }

            // Rank bands map to layers, for example rank 8 falls in 7..10 and gives layer 3;
            // SetMixerGroupLayer rejects layers above BackgroundSources.Count and keeps the
            // current one.
            if (rank <= 4)
                SetMixerGroupLayer(1);
            else if (rank <= 6)
                SetMixerGroupLayer(2);
            else if (rank <= 10)
                SetMixerGroupLayer(3);
            else if (rank <= 12)
                SetMixerGroupLayer(4);
            else if (rank <= 14)
                SetMixerGroupLayer(5);
            else if (rank <= 16)
                SetMixerGroupLayer(6);
            else if (rank <= 20)
                SetMixerGroupLayer(7);
            else
                SetMixerGroupLayer(8);
        }
    }


    public void PlayRainSoundEffect()
    {
        if (Player.Instance._playerData.isSEOn)
        {
            rainingTimer = 3f;
            // The clip only starts when the long source is idle, so repeated rain calls just
            // extend the timer.
            if (!LongEffectSoundSource.isPlaying)
            {
                LongEffectSoundSource.clip = RainSound;
                LongEffectSoundSource.Play();
                LongEffectSoundSource.loop = true;
            }
        }
    }

    public void PlayButtonSoundEffect()
    {
        if (Player.Instance._playerData.isSEOn)
        {
            ButtonSoundSource.clip = ButtonSound;
            ButtonSoundSource.Play();
        }
    }

    public void PlayHumanDropSoundEffect()
    {
        if (Player.Instance._playerData.isSEOn)
        {
            EffectSoundSource.clip = HumanDrop;
            EffectSoundSource.Play();
        }
    }

    public void PlayPlantSoundEffect()
    {
        if (Player.Instance._playerData.isSEOn)
        {
            EffectSoundSource.clip = PlantSound;
            EffectSoundSource.Play();
        }
    }

    public void PlayCameraSoundEffect()
    {
        if (Player.Instance._playerData.isSEOn)
        {
            EffectSoundSource.clip = CameraSound;
            EffectSoundSource.Play();
        }
    }

    public void PlayShipSoundEffect()
    {
        if (Player.Instance._playerData.isSEOn)
        {
            EffectSoundSource.clip = ShipSound;
            EffectSoundSource.Play();
        }
    }

    public void PlayMeteorSoundEffect()
    {
        if (Player.Instance._playerData.isSEOn)
        {
            // Shares the long source with rain, so this replaces whatever that source is playing;
            // the loop flag is left as it was.
            LongEffectSoundSource.clip = MeteorSound;
            LongEffectSoundSource.Play();
        }
    }

    public void PlayWindmillSoundEffect()
    {
        if (Player.Instance._playerData.isSEOn)
        {
            LongEffectSoundSource.clip = WindmillSound;
            LongEffectSoundSource.Play();
        }
    }

    public void PlayApeSoundEffect()
    {
        if (Player.Instance._playerData.isSEOn)
        {
            LongEffectSoundSource.clip = ApeSound;
            LongEffectSoundSource.Play();
        }
    }

    public void PlayAnimalSoundEffect()
    {
        if (Player.Instance._playerData.isSEOn)
        {
            EffectSoundSource.clip = AnimalSound;
            EffectSoundSource.Play();
        }
    }

    public void PlayWindmillLevelUpSoundEffect()
    {
        if (Player.Instance._playerData.isSEOn)
        {
            EffectSoundSource.clip = WindmillLevelUpSound;
            EffectSoundSource.Play();
        }
    }

    public void PlayPurchaseSoundEffect()
    {
        if (Player.Instance._playerData.isSEOn)
        {
            EffectSoundSource.clip = PurchaseSound;
            EffectSoundSource.Play();
        }
    }

    public void SetMixerGroupLayer(int layer)
    {
        // Rejects layers past the list. Layer 0 passes, and since Update's loop starts at 1, no
        // source matches it and every layer fades down.
        if (layer < 0 || layer > BackgroundSources.Count)
        {
            return;
        }

        // Requesting the layer that is already current does not restart the fade.
        if (CurrentLayer == layer)
        {
            return;
        }

        CurrentLayer = layer;
        FadeTimer = TotalFadeTime;
    }

    public void musicManagement(bool isOpen)
    {
        for (int i = 0; i < BackgroundSources.Count; i++)
        {
            // Turns every background source on or off together; a disabled AudioSource stops
            // playing.
            BackgroundSources[i].enabled = isOpen?true:false;
        }
    }

}
