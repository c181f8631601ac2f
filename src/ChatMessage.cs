/*
 * Displays one chat row: Awake binds the child texts and frame, Setup fills them and hides the
 * developer label, and Update keeps the frame sized to the message.
 */
using UnityEngine;
using UnityEngine.UI;

internal class ChatMessage : MonoBehaviour
{
	private Text _nick;
	private Text _time;
	private Text _developer;
	private Text _msg;
	private RectTransform _border;

	private void Awake()
	{
		// Skips the child lookups once the name text is already bound.
		if (_nick != null)
			return;

		_nick = Helper.GetChild<Text>(gameObject, "txt_name");
		_time = Helper.GetChild<Text>(gameObject, "txt_time");
		_developer = Helper.GetChild<Text>(gameObject, "txt_dev");
		_msg = Helper.GetChild<Text>(gameObject, "text_message");

		_border = Helper.GetChild<Image>(gameObject, "frame").GetComponent<RectTransform>();
	}

	public void Setup(string nick, long time, string msg)
	{
		_developer.enabled = false;
		_nick.text = nick;
		
		_time.text = UnixTimeStamp.GetDottedTime(time);
		
		
		_msg.text = msg;
	}
	
	private void Update()
	{
		var textRect = _msg.GetComponent<RectTransform>();
		var v = _border.sizeDelta;
		// Pads the frame around the message text, so a 200x40 text gives a 270x120 frame.
		v.x = 70f + textRect.sizeDelta.x;
		v.y = 80f + textRect.sizeDelta.y;
		_border.sizeDelta = v;
	}
}
