/*
 * Shows the player ranking. On show it turns off camera dragging, fills the header with the
 * player's current division name, icon and bonus wood, stone and gold, and sends a "user/rating"
 * request. The response callback builds records from the first entry of the Rating array, sorts
 * them from highest to lowest rating and places them in pooled rows numbered from 1. Update
 * resizes the scroll content to the last filled row every frame.
 */
using StaticData;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class RatingWindow : GuiScreen
{
    private readonly List<RatingPlayerItem> _items = new List<RatingPlayerItem>();
    private GameObject _sampleItem;
    private GameObject _lastItem;

    public RatingWindow()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();

        _sampleItem = GetChild<RatingPlayerItem>("item").gameObject;
        // The template stays hidden except while the list is rebuilt in the response callback.
        _sampleItem.SetActive(false);
    }

    public override void OnShow()
    {
        base.OnShow();
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;

        // The header below is filled at once; the rows are filled later, when the answer arrives.
        Helper.DoComplexRequest("user/rating", OnCompleteDivision);

        int curDiv = DataStorage.UserProgress.Division;
        var divModel = DataStorage.Divisions[curDiv];
        GetChild<Text>("txt_name_league").text = StaticData.Language.Get(divModel.League) + " " + StaticData.Language.Get(divModel.Name);
        GetChild<Text>("txt_wood").text = divModel.BonusWood.ToString();
        GetChild<Text>("txt_stone").text = divModel.BonusStone.ToString();
        GetChild<Text>("txt_gold").text = divModel.BonusGold.ToString();
        GetChild<Image>("ico_league").sprite = ResourcesStorage.GetSprite("GUI/League/" + divModel.Icon);
    }

    private void OnCompleteDivision(utils.JSONNode answer)
    {
        var list = answer.GetArray("Rating");
        // An empty Rating array leaves the rows from an earlier answer as they were.
        if (list.Count <= 0)
        {
            return;
        }

        var users = new List<RatingRecordItem>();

        // Only the first element of Rating is read, and it must itself be an array of player
        // records.
        var jsonArray = list[0].AsArray;
        for (int i = 0; i < jsonArray.Count; i++)
        {
            var user = new RatingRecordItem();
            user.Setup(jsonArray[i]);
            users.Add(user);
        }


        // Comparing y minus x gives descending order: for x = 1200 and y = 1500 the result is 300,
        // so x goes after y.
        users.Sort((x, y) => y.Rating - x.Rating);
        _sampleItem.SetActive(true);

        int cell = 0;
        for (; cell < users.Count; cell++)
        {
            RatingPlayerItem item;
            if (cell >= _items.Count)
            {
                item = Helper.Clone<RatingPlayerItem>(_sampleItem);
                _items.Add(item);
            }
            else
            {
                item = _items[cell];
            }

            _lastItem = item.gameObject;
            // Rank is position plus one, so the top record is shown as 1.
            item.Setup(users[cell], cell + 1);
            item.gameObject.SetActive(true);
        }

        // Carries on from where the fill loop stopped and hides the surplus pooled rows.
        for (; cell < _items.Count; cell++)
        {
            _items[cell].gameObject.SetActive(false);
        }

        _sampleItem.SetActive(false);
    }

    private void Update()
    {
        Helper.ResizeScrollerContext(_lastItem, false);
    }
}
