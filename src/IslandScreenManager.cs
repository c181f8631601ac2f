/*
 * Screen manager for the island scene: OnStart applies the music and sound options, registers the
 * message and building panels, creates the island, info and upgrade screens and subscribes to
 * IslandCanvas building selection. A selection is passed to BuildingButtons, InfoWindow and
 * UpgradeWindow, and ship changes reported by those windows call back into
 * IslandCanvas.UpdateUserShips. OnUpdate waits for DataLoader, then shows and initialises the
 * island screen once and switches to StartScreen if it differs; it also starts or stops the music
 * to match the option.
 */
using UnityEngine;

/// <summary>
/// Обработка локации.
/// </summary>
internal class IslandScreenManager : ScreenManager
{
    #region Variables

    private InfoWindow _info;
    private UpgradeWindow _upgrade;
    private IslandScreen _island;

    public IslandCanvas Island;
    public BuildingButtons Buildings;
    public MessagesController Messages;
    public AudioSource Music;

    #endregion
    #region GUI methods

    /// <summary>
    /// Static, so a value set before this manager runs is used by the first OnUpdate after the data
    /// loads.
    /// </summary>
    public static string StartScreen = "island";

    protected override void OnStart()
    {
        base.OnStart();

        Music.volume = 0.5f;

        if (Options.Instance.MusicOn)
        {
            Music.Play();
        }

        if (!Options.Instance.SoundsOn)
        {
            // With sounds off, every AudioSource not named "Music" is disabled, IslandCanvas's
            // selection sound included.
            AudioSource[] sounds = FindObjectsOfType<AudioSource>();

            foreach (AudioSource source in sounds)
            {
                if (source.name != "Music")
                {
                    source.enabled = false;
                }
            }
        }

        Add("msg", Messages);
        CreateScreen("island");
        Add("buildings", Buildings);

        // _info and _upgrade are created here, before the subscription below, because
        // OnSelectBuilding dereferences both.
        CreateScreen("info");
        CreateScreen("upgrade");

		Buildings.Visible = true;
		Messages.gameObject.SetActive(true);
        Island.OnSelectBuilding += OnSelectBuilding;
    }
    
    /// <summary>
    /// Создание окна с нужным именем.
    /// </summary>
    /// <param name="screenName">Имя окна.</param>
    /// <param name="sample">Пример для создания (когда меняем уровени я, например).</param>
    /// <returns>Созданый экран.</returns>
    protected override GuiScreen CreateScreen(string screenName, GameObject sample = null)
    {
        GuiScreen screen = null;

        if (sample == null)
        {
            sample = ResourcesStorage.GetScreen(screenName);
        }

        if (sample != null)
        {
            // Only these four names get typed windows here; any other name, or a sample that is
            // missing, goes to the base implementation.
            if (screenName == "tavern")
            {
                screen = Helper.Clone<TavernWindow>(sample, transform);
            }
            else if (screenName == "info")
            {
                screen = _info = Helper.Clone<InfoWindow>(sample, transform);
                // A ship change in either window triggers a ship refresh on the island.
                _info.OnUserShipsChanged += () => { Island.UpdateUserShips(); };
            }
            else if (screenName == "upgrade")
            {
                screen = _upgrade = Helper.Clone<UpgradeWindow>(sample, transform);
                _upgrade.OnUserShipsChanged += () => { Island.UpdateUserShips(); };
                // The upgrade window can raise a selection, which then passes through the same
                // path as a tap.
                _upgrade.OnBuildingChanged += OnSelectBuilding;
            }
            else if (screenName == "island")
            {
                screen = _island = Helper.Clone<IslandScreen>(sample, transform);
            }
        }

        if (screen != null)
        {
            screen.name = screenName;
            Add(screenName, screen);
            return screen;
        }

        return base.CreateScreen(screenName, sample);
    }

    /// <summary>
    /// Обработка нажатия на объект в трехмерном мире.
    /// </summary>
    /// <param name="building">Выбраное строение.</param>
    /// <param name="bType">Тип выбранного строения.</param>
    private void OnSelectBuilding(UserData.UserBuilding building, StaticData.BuildingType bType)
    {
        // отображаем нужные элементы
        Buildings.SelectBuildings(building, bType);

        // оновление активного элемента
        if (building != null)
        {
            // The info window gets the static model for the building's type; null clears it.
            _info.Setup(HelperDataStorage.GetBuildinModel(building.Type));
        }
        else
        {
            _info.Setup(null);
        }

        // The upgrade window gets the user building itself, null included.
        _upgrade.Setup(building);
    }

    #endregion
    #region Override methods

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // дожидаемя окончательной загрузки данных перед переходом на актуальный экран
        if (DataLoader.IsLoaded && !_island.IsIninted)
        {
            // IsIninted stays true after Init, so this sequence runs only once: show the island,
            // init it, refresh ships, apply language, then open StartScreen.
            SwitchScreen("island");
            _island.Init();
            Island.UpdateUserShips();
            OnLangChanged();

            if (StartScreen != "island")
            {
                SwitchScreen(StartScreen);
            }
        }

        // Checked every frame, so toggling the option starts or stops the music without a restart.
        if (Options.Instance.MusicOn && !Music.isPlaying)
        {
            Music.Play();
        }

        if (!Options.Instance.MusicOn && Music.isPlaying)
        {
            Music.Stop();
        }
    }

    protected override void OnSwitchScreen(string switchArgs)
    {
        base.OnSwitchScreen(switchArgs);

        // Fullscreen screens deactivate IslandCanvas, which also stops its Update and touch
        // handling.
        Island.gameObject.SetActive(!CurScreen.IsFullscreen);
    }

    #endregion
}
