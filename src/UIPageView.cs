using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Horizontal pages side by side, pageWidth apart; MoveToPage slides the chosen one into view.
/// Pages count from 1 (MoveToPage(0) also shows the first); AddItem parents an item to a page.
/// </summary>
public class UIPageView : MonoBehaviour
{
    public float pageWidth = 1080f;

    public int currentPage { get; private set; }

    private List<Transform> _pages = new List<Transform>();
    private int _maxPage = 1;

    public void SetMaxPage(int pageCount)
    {
        _maxPage = Math.Max(1, pageCount);
        while (_pages.Count < _maxPage)
        {
            GameObject page = new GameObject("Page" + (_pages.Count + 1));
            page.transform.SetParent(transform);
            _pages.Add(page.transform);
        }
        MoveToPage(currentPage);
    }

    public void AddItem(int page, GameObject item)
    {
        SetMaxPage(Math.Max(_maxPage, page));
        item.transform.SetParent(_pages[page - 1]);
    }

    public void MoveToPage(int page)
    {
        currentPage = Math.Min(Math.Max(page, 1), _maxPage);
        for (int i = 0; i < _pages.Count; ++i)
        {
            _pages[i].localPosition = new Vector3((i + 1 - currentPage) * pageWidth, 0, 0);
            _pages[i].gameObject.SetActive(i < _maxPage);
        }
    }
}
