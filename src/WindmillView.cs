/*
 * Shows the player's windmill level in the scene. Each frame it reads the level from the player
 * singleton, and only when the level differs from the last one applied does it swap the windmill
 * and blade sprites and turn six decoration objects on or off. Levels 1 to 10 add parts step by
 * step, and any other level falls back to the level-1 look.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindmillView : MonoBehaviour {
    public GameObject StreetLight;
    public GameObject Plants;
    public GameObject Balcony;
    public GameObject Flag;
    public GameObject DogHouse;
    public GameObject Dog;

    public SpriteRenderer Windmill;
    public SpriteRenderer Blade;
    /// <summary>
    /// Indexed directly by level, and levels 5 to 10 read index 3, so this list needs at least four
    /// sprites; BladeSprite needs at least two.
    /// </summary>
    public List<Sprite> WindmillSprite;
    public List<Sprite> BladeSprite;

    /// <summary>
    /// Last level applied. It starts at -1 so the first Update applies a look for any level other
    /// than -1; after that it stops the switch from rerunning every frame.
    /// </summary>
    private int displayLevel = -1;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The level is polled every frame rather than pushed here, so a level change made anywhere
        // shows on the next frame.
        SetWindmillLevel(Singleton<Player>.Instance._playerData.WindmillLevel);
    }

    private void SetWindmillLevel(int level)
    {
        if (displayLevel == level) return;
        // Each case sets all eight outputs, so the result depends only on the level and never on
        // what was shown before.
        switch (level)
        {
            // Levels 1 to 5 differ only in sprites, with windmill index 0,1,1,2,3 and blade index
            // 0,0,1,1,1, and every decoration hidden.
            case 1:
                StreetLight.SetActive(false);
                Plants.SetActive(false);
                Balcony.SetActive(false);
                Flag.SetActive(false);
                DogHouse.SetActive(false);
                Dog.SetActive(false);
                Windmill.sprite = WindmillSprite[0];
                Blade.sprite = BladeSprite[0];
                break;
            case 2:
                StreetLight.SetActive(false);
                Plants.SetActive(false);
                Balcony.SetActive(false);
                Flag.SetActive(false);
                DogHouse.SetActive(false);
                Dog.SetActive(false);
                Windmill.sprite = WindmillSprite[1];
                Blade.sprite = BladeSprite[0];
                break;
            case 3:
                StreetLight.SetActive(false);
                Plants.SetActive(false);
                Balcony.SetActive(false);
                Flag.SetActive(false);
                DogHouse.SetActive(false);
                Dog.SetActive(false);
                Windmill.sprite = WindmillSprite[1];
                Blade.sprite = BladeSprite[1];
                break;
            case 4:
                StreetLight.SetActive(false);
                Plants.SetActive(false);
                Balcony.SetActive(false);
                Flag.SetActive(false);
                DogHouse.SetActive(false);
                Dog.SetActive(false);
                Windmill.sprite = WindmillSprite[2];
                Blade.sprite = BladeSprite[1];
                break;
            case 5:
                StreetLight.SetActive(false);
                Plants.SetActive(false);
                Balcony.SetActive(false);
                Flag.SetActive(false);
                DogHouse.SetActive(false);
                Dog.SetActive(false);
                Windmill.sprite = WindmillSprite[3];
                Blade.sprite = BladeSprite[1];
                break;
            // From level 6 the sprites stay at windmill 3 and blade 1, and one decoration is added
            // per level: Flag at 6, Balcony at 7, StreetLight at 8 and Plants at 9.
            case 6:
                StreetLight.SetActive(false);
                Plants.SetActive(false);
                Balcony.SetActive(false);
                Flag.SetActive(true);
                DogHouse.SetActive(false);
                Dog.SetActive(false);
                Windmill.sprite = WindmillSprite[3];
                Blade.sprite = BladeSprite[1];
                break;
            case 7:
                StreetLight.SetActive(false);
                Plants.SetActive(false);
                Balcony.SetActive(true);
                Flag.SetActive(true);
                DogHouse.SetActive(false);
                Dog.SetActive(false);
                Windmill.sprite = WindmillSprite[3];
                Blade.sprite = BladeSprite[1];
                break;
            case 8:
                StreetLight.SetActive(true);
                Plants.SetActive(false);
                Balcony.SetActive(true);
                Flag.SetActive(true);
                DogHouse.SetActive(false);
                Dog.SetActive(false);
                Windmill.sprite = WindmillSprite[3];
                Blade.sprite = BladeSprite[1];
                break;
            case 9:
                StreetLight.SetActive(true);
                Plants.SetActive(true);
                Balcony.SetActive(true);
                Flag.SetActive(true);
                DogHouse.SetActive(false);
                Dog.SetActive(false);
                Windmill.sprite = WindmillSprite[3];
                Blade.sprite = BladeSprite[1];
                break;
            // Level 10 is the only case that shows DogHouse and Dog, along with everything added
            // before.
            case 10:
                StreetLight.SetActive(true);
                Plants.SetActive(true);
                Balcony.SetActive(true);
                Flag.SetActive(true);
                DogHouse.SetActive(true);
                Dog.SetActive(true);
                Windmill.sprite = WindmillSprite[3];
                Blade.sprite = BladeSprite[1];
                break;
            // Level 0, negative levels and anything above 10 land here and look the same as level
            // 1.
            default:
                StreetLight.SetActive(false);
                Plants.SetActive(false);
                Balcony.SetActive(false);
                Flag.SetActive(false);
                DogHouse.SetActive(false);
                Dog.SetActive(false);
                Windmill.sprite = WindmillSprite[0];
                Blade.sprite = BladeSprite[0];
                break;
        }

        // Recorded only after the switch, so if an index lookup throws, the level is tried again
        // on the next frame.
        displayLevel = level;
    }
}
