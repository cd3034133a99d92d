/*
 * Marking dirty only sets a flag; the next Update, or a lookup by creature, rebuilds the views by
 * walking every tile's living creatures, reusing the view already bound to each, creating the
 * missing ones and destroying the rest. Views created later get the stored touch setting.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one MonsterView (from MonsterViewPrefab) per living creature, standing on its tile; the
/// views are brought up to date on the next Update after SetMonsterViewDirty.
/// </summary>
public class MonsterViewManager : Singleton<MonsterViewManager>
{
    public GameObject MonsterViewPrefab;

    /// <summary>
    /// Three spots around a tile's centre; a fourth creature on one tile wraps to the first spot (3
    /// % 3 = 0) and shares its position.
    /// </summary>
    private static readonly Vector3[] SlotOffsets = { new Vector3(-0.35f, 0.25f, 0), new Vector3(0.35f, 0.25f, 0), new Vector3(0, -0.3f, 0) };

    private List<MonsterView> _views = new List<MonsterView>();
    /// <summary>
    /// Starts true so the first Update builds views for creatures that already exist.
    /// </summary>
    private bool _dirty = true;
    /// <summary>
    /// Kept so that views made later by CreateView get the same collider state.
    /// </summary>
    private bool _touchEnable = true;

    void Update()
    {
        if (_dirty)
            Rebuild();
    }

    public void SetMonsterViewDirty()
    {
        _dirty = true;
    }

    /// <summary>
    /// The ice mountain changed its level, so the creatures standing on it are placed again.
    /// </summary>
    public void SetIceMountainViewDirty()
    {
        _dirty = true;
    }

    public void SetMonsterTouchColliderEnable(bool enable)
    {
        _touchEnable = enable;
        foreach (MonsterView view in _views)
        {
            if (view)
                view.GetComponent<Collider2D>().enabled = enable;
        }
    }

    public MonsterView GetMonsterViewByMonsterData(MonsterData data)
    {
        // Rebuilding first lets a creature added since the last frame already have a view to find.
        if (_dirty)
            Rebuild();
        return _views.Find(v => v && v._monsterData == data);
    }

    /// <summary>
    /// Views within radius world units of center, as they stand now (before any pending rebuild).
    /// </summary>
    public List<MonsterView> MonsterOnArea(Vector2 center, float radius)
    {
        return _views.FindAll(v => v && Vector2.Distance(new Vector2(v.transform.position.x, v.transform.position.y), center) <= radius);
    }

    private void Rebuild()
    {
        _dirty = false;
        // Each view that is found again is taken out of old, so whatever is left at the end
        // belonged to dead or removed creatures and is destroyed.
        List<MonsterView> old = _views;
        _views = new List<MonsterView>();
        foreach (TileGround tile in Singleton<Player>.Instance.GetAllTileGround())
        {
            int slot = 0;
            foreach (MonsterData data in tile.GetMonsterData())
            {
                if (data.isDead())
                    continue;
                MonsterView view = old.Find(v => v && v._monsterData == data);
                if (view == null)
                    view = CreateView(data);
                else
                    old.Remove(view);
                Vector3 p = tile.transform.position + SlotOffsets[slot++ % SlotOffsets.Length];
                // z copies y, so depth follows height on screen.
                view.transform.position = new Vector3(p.x, p.y, p.y);
                _views.Add(view);
            }
        }
        foreach (MonsterView view in old)
        {
            if (view)
                Destroy(view.gameObject);
        }
    }

    private MonsterView CreateView(MonsterData data)
    {
        GameObject go = Instantiate(MonsterViewPrefab, transform);
        go.name = "Monster_" + data._MonsterID + "_" + data._AreaTag;
        go.SetActive(true);
        string sprite = "Monster/" + data._MonsterID;
        // A _ViewIndex of n above zero picks Skin[n - 1], while 0 keeps the plain sprite; for
        // example, index 2 adds "_" and Skin[1].
        if (data._ViewIndex > 0)
            sprite += "_" + data._MonsterTableData.Skin[data._ViewIndex - 1];
        go.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(sprite);
        go.GetComponent<Collider2D>().enabled = _touchEnable;
        MonsterView view = go.GetComponent<MonsterView>();
        view._monsterData = data;
        return view;
    }
}
