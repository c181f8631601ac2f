using System;
using UnityEngine.UI;

/// <summary>
/// A UI button bound to the handler that receives its clicks.
/// </summary>
internal class xButton
{
	public readonly Button Obj;

	private readonly Action<Button> _onClick;

	public xButton(Action<Button> onClick, Button button)
	{
		Obj = button;
		_onClick = onClick;
		Obj.onClick.AddListener(OnClick);
	}

	private void OnClick()
	{
		_onClick(Obj);
	}
}
