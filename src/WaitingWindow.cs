/*
 * Overlay window with a single text line that shows a server-wait message when its show tag is
 * "server" and a settings message for any other tag.
 */
using UnityEngine.UI;

internal class WaitingWindow : GuiScreen
{
	private Text _text;

	public WaitingWindow()
	{
		base.IsOver = true;
	}

	protected override void OnStart()
	{
		base.OnStart();
		_text = GetChild<Text>("txt_line0");
	}

	public override void OnShow()
	{
		base.OnShow();
		if (_showTag == "server")
		{
			_text.text = StaticData.Language.Get("waiting_server");
		}
		else
		{
			_text.text = StaticData.Language.Get("application_settings");
		}
	}
}
