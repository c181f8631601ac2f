/*
 * Options dialog with three tabs: settings, help and news. Every button press goes through
 * OnBtnClick, which changes Options.Instance, saves with Saver.DoSave and ends by calling
 * UpdateVis. UpdateVis redraws tab visibility, sliders, notification buttons and the language name
 * from the stored options. Language and name each use a popup closed by HidePopups; the name is
 * cleaned and sent to the server only when it changed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

class OptionsWindow : GuiScreen
{
    public GameObject OptionsNode;
    public GameObject HelpNode;
    public GameObject NewsNode;
    public GameObject LangPopup;
    public GameObject NamePopup;

    private GameObject[] _tabs = new GameObject[3];
    private int _selTab;

    private Slider _music;
    private Slider _sound;
    private Button _notifOn;
    private Button _notifOff;
    private Text _userId;
    private InputField _inputName;
    private Text _lang;

    public OptionsWindow()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();

        // All three tab nodes are turned on before the child lookups; UpdateVis later leaves only
        // the selected one active.
        OptionsNode.SetActive(true);
        HelpNode.SetActive(true);
        NewsNode.SetActive(true);


        _music = GetChild<Slider>("slider_music");
        _sound = GetChild<Slider>("slider_sound");
        // The field names are crossed against the button names: _notifOn holds the off button and
        // is shown while notifications are on.
        _notifOn = GetChild<Button>("btn_notification_off");
        _notifOff = GetChild<Button>("btn_notification_on");

        _userId = GetChild<Text>("txt_id");

        _lang = GetChild<Text>("txt_ language");

        for(int i=0; i<3; i++)
        {
            _tabs[i] = GetChild<Image>("pic_tab" + i).gameObject;
        }

        _inputName = GetChild<InputField>("edit_box");
    }

    public override void OnShow()
    {
        base.OnShow();
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
        HidePopups();

        // Reopening always starts on the first tab.
        _selTab = 0;
        _userId.text = StaticData.Language.Get("id_player") + DataStorage.UserInfo.ID;
        UpdateVis();
    }

    private void HidePopups()
    {
        LangPopup.gameObject.SetActive(false);
        NamePopup.gameObject.SetActive(false);
    }

    private void UpdateVis()
    {

        OptionsNode.SetActive(_selTab == 0);
        HelpNode.SetActive(_selTab == 1);
        if (NewsNode != null)
        {
            NewsNode.SetActive(_selTab == 2);
        }
        for (int i = 0; i < 3; i++)
        {
            // The selected tab's button is hidden, and its highlight picture is shown in its
            // place.
            GetButton("btn_tab" + i).Obj.gameObject.SetActive(i != _selTab);
            _tabs[i].SetActive(i == _selTab);
        }

        // The sliders show only on or off, as 100 or 0.
        _sound.value = Options.Instance.SoundsOn ? 100 : 0;
        _music.value = Options.Instance.MusicOn ? 100 : 0;

        _notifOn.gameObject.SetActive(Options.Instance.NotifsOn);
        _notifOff.gameObject.SetActive(!Options.Instance.NotifsOn);

        _lang.text = StaticData.Language.Get("language_name");
    }

    override public void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_close")
        {
            Saver.DoSave();
            _manager.MoveScreenBack();
            return;
        }

        if (btn.name.StartsWith("btn_tab"))
        {
            // The tab index comes from the button name via Helper.Parse.
            _selTab = Helper.Parse(btn.name);
        }
        else if (btn.name == "btn_music_on")
        {
            Options.Instance.MusicOn = true;
            Saver.DoSave();
        }
        else if (btn.name == "btn_music_off")
        {
            Options.Instance.MusicOn = false;
            Saver.DoSave();
        }
        else if (btn.name == "btn_effect_on")
        {
            Options.Instance.SoundsOn = true;
            // Turning effects on re-enables every audio source not named Music and restarts the
            // looping ones; turning them off only disables them.
            var sources = GameObject.FindObjectsOfType<AudioSource>();
            foreach (var source in sources)
            {
                if (source.name != "Music")
                {
                    source.enabled = true;
                    if (source.loop)
                    {
                        source.Play();
                    }
                }
            }
            Saver.DoSave();
        }
        else if (btn.name == "btn_effect_off")
        {
            Options.Instance.SoundsOn = false;
            var sources = GameObject.FindObjectsOfType<AudioSource>();
            foreach (var source in sources)
            {
                if (source.name != "Music")
                {
                    source.enabled = false;
                }
            }

            Saver.DoSave();
        }
        else if (btn.name == "btn_notification_on")
        {
            Options.Instance.NotifsOn = true;
            Saver.DoSave();
        }
        else if (btn.name == "btn_notification_off")
        {
            Options.Instance.NotifsOn = false;
            Saver.DoSave();
        }
        else if (btn.name == "btn_popup_close")
        {
            HidePopups();
        }
        else if (btn.name == "btn_language")
        {
            LangPopup.gameObject.SetActive(true);
        }
        else if (btn.name == "btn_name")
        {
            _inputName.text = DataStorage.UserInfo.Name;
            NamePopup.gameObject.SetActive(true);
        }
        else if (btn.name.StartsWith("btn_lang_"))
        {
            HidePopups();
            // The language code is the last two characters of the name, so btn_lang_en gives en;
            // UpdateVis runs again when the command calls back.
            new CmdChangeLang(btn.name.Substring(btn.name.Length - 2), UpdateVis).DoIt();
        }
        else if (btn.name == "btn_apply")
        {
            var newName = _inputName.text;
            // Quotes become apostrophes and spaces become underscores, as in PlayerName; for
            // example, Sea Wolf becomes Sea_Wolf.
            newName = newName.Replace("\"", "'");
            newName = newName.Replace(' ', '_');
            HidePopups();
           
            if (newName != DataStorage.UserInfo.Name)
            {
                // The local name changes at once, without waiting on the request, and the name is
                // URL-escaped in the path.
                DataStorage.UserInfo.Name = newName;
                Helper.DoBaseRequest("user/setname/" + WWW.EscapeURL(newName));
            }
        }
        else if (btn.name == "btn_credits")
        {
            _manager.SwitchScreen("credits", null, null);
        }
        else
        {
            base.OnBtnClick(btn);
        }

        // Runs after every branch except close, so the view matches the options just changed.
        UpdateVis();
    }

    public void OnMusicChange()
    {
        // Uses the rounded slider value: 0.4 gives off, while 0.5 and above gives on.
        Options.Instance.MusicOn = (int)(_music.value + 0.5f) > 0;
    }

    public void OnSoundChange()
    {
        // Applies the same enable and restart rule as the effect buttons, but does not save.
        Options.Instance.SoundsOn = (int)(_sound.value + 0.5f) > 0;
        var sources = GameObject.FindObjectsOfType<AudioSource>();
        foreach (var source in sources)
        {
            if (source.name != "Music")
            {
                source.enabled = Options.Instance.SoundsOn;
                if (source.loop && source.enabled)
                {
                    source.Play();
                }
            }
        }
    }

}
