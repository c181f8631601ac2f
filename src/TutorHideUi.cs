using System.Collections.Generic;

/// <summary>
/// Hides the named active objects of the scene until a TutorShowUi step shows them again.
/// </summary>
internal class TutorHideUi : TutorAction
{
	public static readonly List<UnityEngine.GameObject> HidedElements = new List<UnityEngine.GameObject>();

	private readonly List<string> _elements = new List<string>();

	public TutorHideUi(utils.JSONNode node)
	{
		utils.JSONArray array = node.GetArray("Elements");
		for (int i = 0; i < array.Count; i++)
		{
			_elements.Add(array[i].Value);
		}
	}

	public override void DoStart()
	{
		base.DoStart();
		// Objects of an unloaded scene are dropped, so a name is only matched in the current one.
		HidedElements.RemoveAll(x => x == null);
		foreach (string element in _elements)
		{
			UnityEngine.Transform obj = Tutorial.FindObject(element);
			if (obj != null)
			{
				obj.gameObject.SetActive(false);
				HidedElements.Add(obj.gameObject);
			}
		}
	}
}
