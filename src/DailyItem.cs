/*
 * Drives one daily adventure card, chosen by an index into the user's daily data. While that
 * daily's timer is in the future, the card is locked, shows a countdown and an empty portrait.
 * Once the timer has passed, it shows the adventure title and the portrait of the highest-level
 * unit among its first-star enemies. Update refreshes the countdown every frame; when a set timer
 * runs out, it clears it and asks the server for new dailies, then redraws.
 */
using UnityEngine;
using System.Linq;
using StaticData;
using UnityEngine.UI;
using utils;

internal class DailyItem : MonoBehaviour
{
    private Image _icon;
    private Text _timer;
    private Text _caption;
    private Button _btn;
    private Text _lock;
    private Text _unlock;

    private int _daily;

    private void Awake()
    {
        if(_icon!=null)
            return;
        _icon = Helper.GetChild<Image>(gameObject, "ico");
        _timer = Helper.GetChild<Text>(gameObject, "txt_timer");
        _caption = Helper.GetChild<Text>(gameObject, "txt_caption");
        _btn = GetComponent<Button>();
        _lock = Helper.GetChild<Text>(gameObject, "txt_task_open");
        _unlock = Helper.GetChild<Text>(gameObject, "txt_task");
    }

    public void Setup(int daily)
    {
        _daily = daily;
        // Clickable only when the timer is earlier than now; at exactly now the card is neither
        // clickable nor locked.
        _btn.interactable = DataStorage.UserDailycs.GetTimer(_daily) < UnixTimeStamp.TimeStamp;

        var isLock = DataStorage.UserDailycs.GetTimer(_daily) > UnixTimeStamp.TimeStamp;
        _unlock.gameObject.SetActive(!isLock);
        _lock.gameObject.SetActive(isLock);
        _timer.gameObject.SetActive(isLock);

        if (DataStorage.UserDailycs.GetTimer(_daily) > UnixTimeStamp.TimeStamp)
        {
            _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/empty");
        }
        else
        {
            var adventure =
                DataStorage.Adventures.Values.FirstOrDefault(x => x.ID == DataStorage.UserDailycs.GetId(_daily));
            if(adventure == null) return;

            _caption.text = StaticData.Language.Get(adventure.Title);

            // Portrait pick: among Unit crews of the first star, the highest Level wins and ties
            // keep the earlier one; for levels 3, 5, 5 the first 5 is shown.
            var crews = DataStorage.AdventuresCrew.Values.Where(x => x.Adventure == adventure.ID &&
                                        x.Stars == AdvStars.First && x.Type == CrewType.Unit).ToList();
            var maxModel = DataStorage.Units[crews[0].CrewID];
            for(int i =0; i < crews.Count; i++)
            {
                var model = DataStorage.Units[crews[i].CrewID];
                if (model.Level > maxModel.Level)
                    maxModel = model;
            }

            _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + maxModel.Prefub);
        }
    }

    void Update()
    {
        if (DataStorage.UserDailycs.GetTimer(_daily) > UnixTimeStamp.TimeStamp)
            _timer.text = UnixTimeStamp.GetDottedTimeSpan(DataStorage.UserDailycs.GetTimer(_daily));
        else
        {
            _timer.text = "00:00:00";
            // A request goes out only while the stored timer is positive; ClearTimer runs before
            // it, and the reply updates the dailies before Setup redraws this card.
            if (DataStorage.UserDailycs.GetTimer(_daily) > 0)
            {
                DataStorage.UserDailycs.ClearTimer(_daily);
                Net.Request("daily", r =>
                {
                    DataStorage.UserDailycs.Update(r);
                    Setup(_daily);
                });
            }
        }
    }
}
