/*
 * Draws page-indicator dots for a scroll view and highlights the one for the page in view. Each
 * frame, Update reads the content size and scroll position from Scroller and/or Closer, works out
 * the page count and current page, and passes them to Setup and Highlight. Dots are cloned from a
 * hidden child named "spot". Listeners learn of page changes through OnChangeCurrent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class Pager : MonoBehaviour
{
	/// <summary>
	/// Hidden template dot; all spots are clones of it.
	/// </summary>
	GameObject _sample;

	/// <summary>
	/// Viewport size along the scroll axis, measured once on first use and then shared by both the
	/// Scroller and Closer branches.
	/// </summary>
	float _pageSize = -1;

	void Awake()
	{
		if(null != _sample)
			return;
		_sample = Helper.GetChild<Image>(this.gameObject, "spot").gameObject;
		_sample.SetActive(false);
	}

	readonly List<Image> _spots = new List<Image>();
	void Setup(int count)
	{
		// The template is briefly activated so new clones start active, then hidden again.
		_sample.SetActive(true);
		for(int i = 0, n = Math.Max(_spots.Count, count); i < n; i++)
		{
			if(i >= _spots.Count)
			{
				Image img = Helper.Clone<Image>(_sample, null);
				_spots.Add(img);
			}
			// Spots are never destroyed; any beyond count are only deactivated, so they can be
			// reused if the page count grows.
			_spots[i].gameObject.SetActive(i < count);
		}
		_sample.SetActive(false);
	}

	int _highlight = -1;
	public void Highlight(int idx)
	{
		// Skips the update when the clamped index is unchanged, so OnChangeCurrent fires only on a
		// real change.
		if(_highlight == Math.Max(Math.Min(idx, _spots.Count - 1), 0))
			return;

		if(idx > _spots.Count - 1)
			idx = _spots.Count - 1;
		if(idx < 0)
			idx = 0;

		_highlight = idx;

		for(int i = 0; i < _spots.Count; i++)
			_spots[i].transform.localScale = Vector3.one * (i == idx ? 1: 0.6f);
		if(null != OnChangeCurrent)
			OnChangeCurrent();
	}

	public int Current
	{ get { return _highlight; } }
	public ScrollRect Scroller;
	public ScrollerWithCloser Closer;
	public Action OnChangeCurrent;
	void Update()
	{
		if(null != Scroller)
		{
			if(Scroller.horizontal)
			{
				if(_pageSize < 0)
					_pageSize = Scroller.GetComponent<RectTransform>().rect.width;
				// 0.9 rounds up a partial page that is at least a tenth of a page, e.g. content
				// 1000 in a 400 viewport gives (int)(0.9 + 2.5) = 3 pages.
				int count = (int)(0.9f + Scroller.content.sizeDelta.x / _pageSize);
				if(count != _spots.Count)
					Setup(count);
				float p = _pageSize / Scroller.content.sizeDelta.x;
				// With the same numbers, p = 0.4, so a normalized position of 0.5 gives page
				// (int)1.25 = 1.
				Highlight((int)(Scroller.normalizedPosition.x / p));
			}
			else
			{
				if(_pageSize < 0)
					_pageSize = Scroller.GetComponent<RectTransform>().rect.height;
				int count = (int)(0.9f + Scroller.content.sizeDelta.y / _pageSize);
				if(count != _spots.Count)
					Setup(count);
				float p = _pageSize / Scroller.content.sizeDelta.y;
				Highlight((int)(Scroller.normalizedPosition.y / p));
			}
		}
		if(null != Closer)
		{
			if(Closer.horizontal)
			{
				if(_pageSize < 0)
					_pageSize = Closer.GetComponent<RectTransform>().rect.width;
				int count = (int)(0.9f + Closer.content.sizeDelta.x / _pageSize);
				if(count != _spots.Count)
					Setup(count);
				float p = _pageSize / Closer.content.sizeDelta.x;
				Highlight((int)(Closer.normalizedPosition.x / p));
			}
			else
			{
				if(_pageSize < 0)
					_pageSize = Closer.GetComponent<RectTransform>().rect.height;
				int count = (int)(0.9f + Closer.content.sizeDelta.y / _pageSize);
				if(count != _spots.Count)
					Setup(count);
				float p = _pageSize / Closer.content.sizeDelta.y;
				Highlight((int)(Closer.normalizedPosition.y / p));
			}
		}
	}
}
