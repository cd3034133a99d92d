/*
 * Backs the simulation test controls: Start hides them, and their handlers forward to
 * SimulationManager and ParameterFacade. The strategy dropdown is filled from the recipes' memo
 * fields, so option i is recipe i. Choosing one stores the index, refreshes the strategy and
 * copies the recipe's river and desert water values into GlobalDefine. A music button cycles
 * through the musics clips on the audio source.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

public class SimulationUIEvents : MonoBehaviour {
    public GameObject btn8hrs;
    public Toggle toggleIsSimulate;
    public GameObject worldMap;
    public Dropdown dropDown;

    public Button musicButton;
    public AudioSource audioSource;
    public List<AudioClip> musics;

    public GameObject DebugNode;
    // Use this for initialization
    void Start () {

        btn8hrs.SetActive(false);
        toggleIsSimulate.gameObject.SetActive(false);
        dropDown.gameObject.SetActive(false);

        musicButton.gameObject.SetActive(false);

        DebugNode.gameObject.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void on8HrsButtonClicked()
    {
        Singleton<ParameterFacade>.Instance.GameUpdate(19200);
    }

    public void onIsSimulateButtonToggled()
    {
        if (toggleIsSimulate.isOn)
        {
            Singleton<SimulationManager>.Instance.isAutoSimulate = true;
        }
        else
        {
            Singleton<SimulationManager>.Instance.isAutoSimulate = false;
        }
    }

    public void resetStrategyOption()
    {
        SimulationManager instance = Singleton<SimulationManager>.Instance;
        // Options are cleared first, so repeated calls replace the list instead of appending to
        // it.
        dropDown.ClearOptions();
        List<string> options = new List<string>();
        Debug.Log("Recipe Count : " + instance.simprop.recipe.Count);
        for (var i = 0; i < instance.simprop.recipe.Count; ++i)
        {
            options.Add(instance.simprop.recipe[i].memo);
        }
        dropDown.AddOptions(options);
    }

    public  void onSelectSimulateStrategy(int index)
    {
        SimulationManager instance = Singleton<SimulationManager>.Instance;
        
        Debug.Log("on select simulate strategy : value " + dropDown.value);

        // selected_recipe is set before CheckRecipe because CheckRecipe reads it to pick the
        // strategy.
        instance.simprop.selected_recipe = dropDown.value;
        instance.CheckRecipe();

        // Only the four river and desert values are pushed to GlobalDefine; energy_cost_water is
        // read from the recipe directly by IsEnergeEnough.
        Singleton<GlobalDefine>.Instance.WaterConsumeSubtractionRiverEffect = instance.simprop.recipe[instance.simprop.selected_recipe].water_inc_const_river;
        Singleton<GlobalDefine>.Instance.WaterConsumeMultiplierRiverEffect = instance.simprop.recipe[instance.simprop.selected_recipe].water_inc_rate_river;

        Singleton<GlobalDefine>.Instance.WaterConsumeAddendDesertEffect = instance.simprop.recipe[instance.simprop.selected_recipe].water_dec_const_desert;
        Singleton<GlobalDefine>.Instance.WaterConsumeMultiplierDesertEffect = instance.simprop.recipe[instance.simprop.selected_recipe].water_dec_rate_desert;
    }

    public void onChangeMusic()
    {
        int i = 0;
        // i ends one past the matching clip, so musics[i] is the next clip. If nothing matches or
        // the last clip is playing, i equals Count and playback wraps to the first clip, index 0.
        foreach(AudioClip clip in musics)
        {
            // With three clips and clip 1 playing, i reaches 2 at the match and clip 2 plays. With
            // clip 2 playing, i reaches 3, which equals Count, so clip 0 plays.
            ++i;
            if(audioSource.clip == clip)
            {
                break;
            }
        }
        if(i == musics.Count)
        {
            i = 0;
            audioSource.clip = musics[0];
        }
        else
        {
            audioSource.clip = musics[i];
        }

        audioSource.loop = true;
        audioSource.Play();
        // The label shows i, the index of the clip now playing.
        musicButton.GetComponentInChildren<Text>().text = "Current:"+i;
    }
}
