using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a toxic mark (from ToxicPrefab) on every tile whose _Toxic is above zero and hides the
/// others; brought up to date on the next Update after SetToxicEffectDirty.
/// </summary>
public class ToxicEffectControl : Singleton<ToxicEffectControl>
{
    public GameObject ToxicPrefab;

    private Dictionary<int, GameObject> _marks = new Dictionary<int, GameObject>();
    private bool _dirty = true;

    public void SetToxicEffectDirty()
    {
        _dirty = true;
    }

    void Update()
    {
        if (!_dirty)
            return;
        _dirty = false;
        foreach (TileGround tile in Singleton<Player>.Instance.GetAllTileGround())
        {
            bool toxic = tile._TileGroundData._Toxic > 0;
            GameObject mark;
            if (!_marks.TryGetValue(tile._AreaTag, out mark))
            {
                if (!toxic)
                    continue;
                Vector3 p = tile.transform.position;
                mark = Instantiate(ToxicPrefab, new Vector3(p.x, p.y, p.y), transform.rotation, transform);
                mark.name = "Toxic_" + tile._AreaTag;
                _marks[tile._AreaTag] = mark;
            }
            mark.SetActive(toxic);
        }
    }
}
