/// <summary>
/// Shows a talking head with its message and arrows over the current screen. It ends on a click on
/// the head's screen, or when the player leaves the screen under it.
/// </summary>
internal class TutorSpokenHead : TutorAction
{
	/// <summary>
	/// The name of the scene object the arrow points at; empty for none.
	/// </summary>
	protected string _arrow;

	protected ArrowSide _arrowSide;

	private readonly string _head;
	private readonly string _text;
	private readonly HeadPos _pos;
	private readonly DarkMode _dark;
	private readonly float _offset;
	private readonly bool _world;
	private readonly string _arrow2;
	private readonly ArrowSide _arrow2Side;
	private SpokenHead _view;
	private GuiScreen _screen;
	private bool _clicked;
	private bool _finished;

	public TutorSpokenHead(utils.JSONNode node)
	{
		_head = node.GetKey("Head");
		_text = node.GetKey("Text");
		_pos = node.GetEnum("Pos", HeadPos.LeftBottom);
		_dark = node.GetEnum("Dark", DarkMode.FullScreen);
		_arrow = node.GetKey("Arrow");
		_arrowSide = node.GetEnum("ArrowSide", ArrowSide.None);
		_offset = node.GetFloat("Offset", 0f);
		_world = node.GetBool("World", false);
		_arrow2 = node.GetKey("Arrow2");
		_arrow2Side = node.GetEnum("Arrow2Side", ArrowSide.None);
	}

	public override void DoStart()
	{
		base.DoStart();
		_screen = Tutorial.Instance.UI.GetCurScreen();
		// The head is shown over the current screen without entering the back history.
		_view = Tutorial.Instance.UI.GetScreen<SpokenHead>("spoken_head");
		_view.SetPers(_head);
		_view.SetMessage(_text, _pos);
		_view.SetDarkMode(_dark);
		_view.SetArrow(Tutorial.FindObject(_arrow), _offset, _arrowSide, _world);
		_view.SetArrow2(Tutorial.FindObject(_arrow2), _offset, _arrow2Side);
		_view.OnDarkClick = () => _clicked = true;
	}

	public override void DoUpdate()
	{
		base.DoUpdate();
		if (!_finished && (_clicked || Tutorial.Instance.UI.GetCurScreen() != _screen))
		{
			_finished = true;
			_view.OnDarkClick = null;
			_view.Visible = false;
		}
	}

	public override bool IsFinished()
	{
		return _finished;
	}
}
