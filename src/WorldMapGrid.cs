/*
 * Keeps one overlay sprite per map tile and animates the whole set. Start creates the overlays,
 * keyed by tile coordinates. DisplayVisibleGrid switches between shown and hidden and sets a
 * center tile, and Update then fades each overlay in or out as a ring that spreads from that
 * center over two seconds. SetGridSelected and the Shining coroutine swap overlay sprites between
 * UIManager's tileGrid1 and tileGrid2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldMapGrid : MonoBehaviour {
    public GameObject _GridPrefab;

    /// <summary>
    /// The key is x * 1000 + y; for example, tile (12, 7) is 12007 and decodes back with / 1000 and
    /// % 1000. This holds only while y stays within 0 to 999.
    /// </summary>
    public Dictionary<int, SpriteRenderer> _Grids = new Dictionary<int, SpriteRenderer>();
    private Vector2 _TargetPosition = Vector2.zero;
    /// <summary>
    /// Target state. Update checks it every frame, and DisplayVisibleGrid ignores calls that repeat
    /// it.
    /// </summary>
    private bool _Visible = false;
    /// <summary>
    /// Seconds since the last show/hide switch, which drive the ring; from 2 s on, Update sets all
    /// alphas at once.
    /// </summary>
    private float _DisplayTimer = 0;
    /// <summary>
    /// Seconds the grid has been visible, reported when it is hidden again.
    /// </summary>
    private float _StayTimer = 0;

	// Use this for initialization
	void Start () {
        foreach (TileGround tileGround in Singleton<Player>.Instance.GetAllTileGround())
        {
            Vector3 v = new Vector3(tileGround.gameObject.transform.position.x, tileGround.gameObject.transform.position.y, 0);
            GameObject _newInstance = Instantiate(_GridPrefab, v, gameObject.transform.rotation, gameObject.transform);
            // Dictionary.Add throws if a second tile has the same coordinates.
            _Grids.Add(tileGround._CoorX * 1000 + tileGround._CoorY, _newInstance.GetComponent<SpriteRenderer>());
            // Overlays start inactive and appear only through DisplayVisibleGrid.
            _newInstance.SetActive(false);
        }
	}
	
    public void SetGridSelected(int tag, bool selected)
    {
        // A tag with no matching key is a no-op.
        if(!_Grids.ContainsKey(tag))
        {
            return;
        }
        if (selected)
        {
            _Grids[tag].GetComponent<SpriteRenderer>().sprite = Singleton<UIManager>.Instance.tileGrid2;
        }
        else
        {
            _Grids[tag].GetComponent<SpriteRenderer>().sprite = Singleton<UIManager>.Instance.tileGrid1;
        }
    }

    public void DisplayVisibleGrid(int x, int y, bool visible)
    {
        // A repeated call with the same state does nothing, so the center of a running fade does
        // not move.
        if (_Visible == visible) return;
        if(!_Visible)
        {
            _StayTimer = 0;
        }
        else
        {
            // Hiding logs how long the grid stayed visible, in whole seconds after the cast to
            // long.
            Singleton<AnalyticsManager>.Instance.LogTimingEvent(AnalyticsEventCategory.Map.ToString(), (long)_StayTimer, "UseRain",string.Empty);
        }
        _TargetPosition = new Vector2(x, y);
        _Visible = visible;
        _DisplayTimer = 0;
        if (visible)
        {
            // Showing reactivates overlays at alpha 0 so Update can fade them in; tiles with the
            // top water rank get a light green tint.
            foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
            {
                TileGround item = Singleton<Player>.Instance.GetTileByTag(pair.Key);
                // Outside ECS_ControlMeteor, Hotel and Reserve tiles are skipped and not
                // reactivated.
                if(Singleton<GameController>.Instance.CurrentControlState != ControlState.ECS_ControlMeteor)
                {
                    if (item.HasEffect(TileGroundEffectType.Hotel) || item.HasEffect(TileGroundEffectType.Reserve))
                    {
                        continue;
                    }
                }
                if (item.IsTopWaterRank())
                {
                    pair.Value.color = new Color(0.8f, 0.9f, 0.8f, 0f);
                }
                else
                {
                    pair.Value.color = new Color(1f, 1f, 1f, 0f);
                } 
                pair.Value.gameObject.SetActive(true);
            }
        }
    }

    // Update is called once per frame
    void Update () {
		// While hiding, a ring fades overlays out for 2 s; after that, every frame deactivates all
		// overlays and resets their alpha to 0.
		if(!_Visible)
        {
            if (_DisplayTimer < 2f)
            {
                _DisplayTimer += Time.deltaTime;
                foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
                {
                    int x = pair.Key / 1000;
                    int y = pair.Key % 1000;
                    int d = Singleton<GlobalDefine>.Instance.DistanceOfTile((int)this._TargetPosition.x, (int)this._TargetPosition.y, x, y);
                    // The ring's outer edge moves out at 5 tiles per second and the ring is 2
                    // tiles wide, so a tile at distance d fades while 5t - 2 < d < 5t. For
                    // example, d = 3 fades for t between 0.6 and 1.0 s. Tiles farther than 10 are
                    // never reached and only jump at the 2 s mark.
                    if (_DisplayTimer * 5f > d && _DisplayTimer * 5f - 2f < d)
                    {
                        // At 5 alpha per second a full fade takes 0.2 s, well inside the 0.4 s a
                        // tile spends in the ring.
                        float tempAdjustment = 5f*Time.deltaTime;
                        float newValue = pair.Value.color.a - tempAdjustment;
                        if (newValue < 0) newValue = 0;
                        Color tempC = pair.Value.color;
                        tempC.a = newValue;
                        pair.Value.color = tempC;
                    }
                }

            }
            else
            {
                foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
                {
                    pair.Value.gameObject.SetActive(false);
                    Color tempC = pair.Value.color;
                    tempC.a = 0;
                    pair.Value.color = tempC;
                }
            }
        }
        else
        {
            // Showing mirrors hiding: alpha is raised toward 1, and then every overlay is set to
            // 1.
            _StayTimer += Time.deltaTime;
            if (_DisplayTimer < 2f)
            {
                _DisplayTimer += Time.deltaTime;
                foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
                {
                    int x = pair.Key / 1000;
                    int y = pair.Key % 1000;
                    int d = Singleton<GlobalDefine>.Instance.DistanceOfTile((int)_TargetPosition.x, (int)_TargetPosition.y, x, y);
                    if (_DisplayTimer * 5f > d && _DisplayTimer * 5f - 2f < d)
                    {
                        float tempAdjustment = 5f * Time.deltaTime;
                        float newValue = pair.Value.color.a + tempAdjustment;
                        if (newValue > 1) newValue = 1;
                        Color tempC = pair.Value.color;
                        tempC.a = newValue;
                        pair.Value.color = tempC;
                    }
                }
            }
            else
            {
                // Overlays skipped on show stay inactive, so only their alpha changes here.
                foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
                {
                    Color tempC = pair.Value.color;
                    tempC.a = 1;
                    pair.Value.color = tempC;
                }
            }
        }
    }

    /// <summary>
    /// Flashes every overlay between tileGrid2 and tileGrid1 six times, 0.5 s per step and about 6
    /// s in all, ending on tileGrid1 and so clearing any selection sprite.
    /// </summary>
    public void GridShining()
    {
        StartCoroutine(Shining());
    }

    IEnumerator Shining()
    {
        yield return new WaitForSeconds(0.5f);
        foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
        {
            pair.Value.sprite = Singleton<UIManager>.Instance.tileGrid2;
        }
        yield return new WaitForSeconds(0.5f);
        foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
        {
            pair.Value.sprite = Singleton<UIManager>.Instance.tileGrid1;
        }
        yield return new WaitForSeconds(0.5f);
        foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
        {
            pair.Value.sprite = Singleton<UIManager>.Instance.tileGrid2;
        }
        yield return new WaitForSeconds(0.5f);
        foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
        {
            pair.Value.sprite = Singleton<UIManager>.Instance.tileGrid1;
        }
        yield return new WaitForSeconds(0.5f);
        foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
        {
            pair.Value.sprite = Singleton<UIManager>.Instance.tileGrid2;
        }
        yield return new WaitForSeconds(0.5f);
        foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
        {
            pair.Value.sprite = Singleton<UIManager>.Instance.tileGrid1;
        }
        yield return new WaitForSeconds(0.5f);
        foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
        {
            pair.Value.sprite = Singleton<UIManager>.Instance.tileGrid2;
        }
        yield return new WaitForSeconds(0.5f);
        foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
        {
            pair.Value.sprite = Singleton<UIManager>.Instance.tileGrid1;
        }
        yield return new WaitForSeconds(0.5f);
        foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
        {
            pair.Value.sprite = Singleton<UIManager>.Instance.tileGrid2;
        }
        yield return new WaitForSeconds(0.5f);
        foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
        {
            pair.Value.sprite = Singleton<UIManager>.Instance.tileGrid1;
        }
        yield return new WaitForSeconds(0.5f);
        foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
        {
            pair.Value.sprite = Singleton<UIManager>.Instance.tileGrid2;
        }
        yield return new WaitForSeconds(0.5f);
        foreach (KeyValuePair<int, SpriteRenderer> pair in _Grids)
        {
            pair.Value.sprite = Singleton<UIManager>.Instance.tileGrid1;
        }
    }
}
