/*
 * Reactivates UI objects that TutorHideUi stored, matching the names listed in the step's
 * "Elements" array.
 */
using System.Collections.Generic;
using System.Linq;

internal class TutorShowUi : TutorAction
{
	private List<string> _elements = new List<string>();

	public TutorShowUi(utils.JSONNode node)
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
		foreach (string element in _elements)
		{
			// Only the first stored object with each name is restored and removed from the shared
			// list.
			UnityEngine.GameObject gameObject = TutorHideUi.HidedElements.FirstOrDefault((UnityEngine.GameObject x) => x.name == element);
			if (gameObject != null)
			{
				TutorHideUi.HidedElements.Remove(gameObject);
				gameObject.SetActive(true);
			}
		}
	}
}
