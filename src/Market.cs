/*
 * Lets the player swap one of four resources for another; the fourth appears as skull in the UI.
 * Toggle changes run OnSelectionChanged, which picks the give and get indexes, grays out the
 * matching get toggle, reads the conversion price and sizes the slider. Slider moves run
 * OnSliderValueChanged to show the cost. The change button confirms, checks the cost again, sends
 * a market request and reshows the screen with the returned resources. When the fourth resource is
 * given, the cost comes from a three-part linear table instead of amount times price, and that
 * table appears in both the confirm handler and the slider handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

class Market : GuiScreen
{
    /// <summary>
    /// Set while OnSelectionChanged runs, so that toggle changes it makes itself return at once
    /// instead of re-entering it.
    /// </summary>
    private bool _skipEvent;
    /// <summary>
    /// Indexes into _resNames for the resource given and the one received; -1 while none is chosen.
    /// </summary>
    private int giveRes;
    private int getRes;
    /// <summary>
    /// Units of the given resource paid per unit received, as set by OnSelectionChanged.
    /// </summary>
    private float _curPrice;
    private readonly List<Text> _curVal = new List<Text>();
    private readonly List<Text> _price = new List<Text>(); 
    private readonly List<Toggle> _give = new List<Toggle>(); 
    private readonly List<Toggle> _get = new List<Toggle>(); 
    private readonly String[] _resNames = new String[] {"wood", "stone", "gold", "real"};
    private Slider _slider;
    private Text _sliderVal;
    private Text _bonusVal;
    private Image _bonusIcon;
    private Image _sliderIcon;

    public Material Grayscale;


    public Market()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();
        for (int i=0; i<4; i++)
        {
            // The fourth slot uses skull in its child names, while _resNames keeps real for
            // lookups and requests.
            var name = i < 3 ? _resNames[i] : "skull";

            _curVal.Add(GetChild<Text>("txt_" + name + "_count"));
            _price.Add(GetChild<Text>("txt_" + name + "_price"));
            _give.Add(GetChild<Toggle>(name));
            _get.Add(GetChild<Toggle>(name + "_get"));
        }
        _slider = GetChild<Slider>("slider");
        _sliderVal = GetChild<Text>("txt_slider_val");
        _bonusVal = GetChild<Text>("txt_bonus_val");
        _bonusIcon = GetChild<Image>("bonus_res_icon"); 
        _sliderIcon = GetChild<Image>("give_res_icon"); 
    }

    public override void OnShow()
    {
        base.OnShow();
        // Camera dragging is turned off while the market is open.
        var cam = Camera.main.GetComponent<CameraIsland>();
        if (cam != null)
        {
            cam.DragEnabled = false;
        }

        _curVal[0].text = DataStorage.UserRes.Wood.ToString();
        _curVal[1].text = DataStorage.UserRes.Stone.ToString();
        _curVal[2].text = DataStorage.UserRes.Gold.ToString();
        _curVal[3].text = DataStorage.UserRes.Real.ToString();

        // A tag naming wood, stone or gold preselects giving the fourth resource for that one; any
        // other tag keeps the current toggles.
        if (_showTag == "wood")
        {
            _give[3].isOn = true;
            _get[0].isOn = true;
        }
        if (_showTag == "stone")
        {
            _give[3].isOn = true;
            _get[1].isOn = true;
        }
        if (_showTag == "gold")
        {
            _give[3].isOn = true;
            _get[2].isOn = true;
        }

        OnSelectionChanged();
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_change")
        {
            MessagesController.ShowConfirm(StaticData.Language.Get("market_confirm"), () =>
            {
                // Cost is the slider amount times the unit price, truncated; for example, 40 units
                // at 2.5 cost 100.
                var res = (int)(_slider.value * _curPrice);
                // For the fourth resource the table replaces that cost: under 10 costs 1, and the
                // three linear parts meet near 281 at 6000 and near 627 at 51000.
                if (giveRes == 3)
                {
                    if (_slider.value < 10)
                    {
                        res = 1;
                    }
                    else if (_slider.value < 6001)
                    {
                        res = (int)(0.046744574f * (_slider.value - 10) + 1);
                    }
                    else if (_slider.value < 51001)
                    {
                        res = (int)(0.007688889f * (_slider.value - 6000) + 281);
                    }
                    else
                    {
                        res = (int)(0.0036225491f * (_slider.value - 51000) + 627);
                    }
                }
                // A zero cost or a shortfall stops here, before any request is sent.
                if (DataStorage.UserRes.GetResources(giveRes) < res || res == 0)
                {
                    MessagesController.ShowMessage(string.Format(StaticData.Language.Get("not_enought_resources")));
                    return;
                }
                // The request path is market/give/get/amount, for example market/wood/gold/25. The
                // reply's UserRes replaces the local counts, and OnShow redraws with them.
                Helper.DoComplexRequest("market/" + _resNames[giveRes] + "/" + _resNames[getRes] + "/" + _slider.value, answer =>
                {
                    DataStorage.UserRes.Update(answer["UserRes"]);
                    OnShow();
                });
            }, null);
            return;
        }
        base.OnBtnClick(btn);
    }

    public void OnSelectionChanged()
    {
        if (_skipEvent)
        {
            return;
        }
        _skipEvent = true;

        giveRes = -1;
        for (int i=0; i < 4; i++)
        {
            if (_give[i].isOn)
            {
                giveRes = i;
               
                // Fills the price column relative to the given resource. The same index shows a
                // dash, prices under 1 show nothing, and others show 1/N with N rounded, so 3.6
                // shows 1/4.
                for (int j=0; j < 4; j++)
                {
                    var price = DataStorage.GetConversionPrice(_resNames[i], _resNames[j]);
                    if (price < 1f)
                    {
                        _price[j].text = string.Empty;
                    }
                    else
                    {
                        var iprice = (int)(price + 0.5f);
                        _price[j].text = (j == i ? "-" : "1/" + iprice);
                    }
                    
                }

                // The get toggle matching the give choice is cleared, then disabled and grayed
                // below.
                if (_get[i].isOn)
                {
                    _get[i].isOn = false;
                }
            }
            _get[i].interactable = i != giveRes;

            var bg = Helper.GetChild<Image>(_get[i].gameObject, "Background");
            var icon = Helper.GetChild<Image>(_get[i].gameObject, "Image");
            var point = Helper.GetChild<Image>(_get[i].gameObject, "point");
            
            bg.material = i != giveRes ? null : Grayscale;
            icon.material = i != giveRes ? null : Grayscale;
            point.material = i != giveRes ? null : Grayscale;
        }
        // With nothing to give, the slider and icons are left as they were.
        if (giveRes < 0)
        {
            _skipEvent = false;
            return;
        }
        getRes = -1;
        for (int i = 0; i < 4; i++)
        {
            if (_get[i].isOn)
            {
                getRes = i;
            }
        }

        // With no get choice, it falls back to (giveRes+1)%3, so 0 gives 1, 1 gives 2, 2 gives 0
        // and 3 gives 1; the fourth resource is never the default target.
        if (getRes == -1)
        {
            getRes = (giveRes + 1) % 3;
            _get[getRes].isOn = true;
        }

        _curPrice = DataStorage.GetConversionPrice(_resNames[giveRes], _resNames[getRes]);
        // Prices under 1 become 0.01 here; the per-unit price is then derived again by
        // GetPriceForValue for the maximum amount.
        if (_curPrice < 1)
        {
            _curPrice = 0.01f;
        }

        var warehouse = HelperDataStorage.GetBuildinModel(StaticData.BuildingType.WareHouse);

        // This is the room left in the warehouse for the received resource. The slider is usable
        // only if the player can pay one unit and this room is positive.
        var warehouseCapacity = warehouse.GetCapacity(getRes) - DataStorage.UserRes.GetResources(getRes);
        _slider.interactable = _curPrice <= DataStorage.UserRes.GetResources(giveRes) && warehouseCapacity > 0;

        if (_slider.interactable)
        {
            // The most that can be received is what the stock buys at the unit price, capped by
            // warehouse room. For example, 500 given at 4 per unit buys 125, cut to 80 if only 80
            // fits. The slider starts at that maximum.
            var maxVal = (int)(DataStorage.UserRes.GetResources(giveRes) / _curPrice);
            if (_curPrice < 1f)
            {
                _curPrice = GetPriceForValue(maxVal);
            }
            _slider.maxValue = Math.Min(maxVal, warehouseCapacity);
            _slider.value = _slider.maxValue;
        }
        else
        {
            _slider.value = 0;
            _sliderVal.text = StaticData.Language.Get("market_not_enought");
        }

        var name = giveRes < 3 ? _resNames[giveRes] : "skull";
        _sliderIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/" + name);
        name = getRes < 3 ? _resNames[getRes] : "skull";
        _bonusIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/" + name);

        // Refreshes the cost texts for the new slider value before the guard is lifted.
        OnSliderValueChanged();
        _skipEvent = false;
    }

    public void OnSliderValueChanged()
    {
        if (_slider != null)
        {
            // _sliderVal shows the cost in given units, and _bonusVal shows the amount received.
            int price = (int)(_slider.value * _curPrice);
            if (giveRes == 3)
            {
                if (_slider.value < 10)
                {
                    price = 1;
                }
                else if (_slider.value < 6001)
                {
                    price = (int)(0.046744574f * (_slider.value - 10) + 1);
                }
                else if (_slider.value < 51001)
                {
                    price = (int)(0.007688889f * (_slider.value - 6000) + 281);
                }
                else
                {
                    price = (int)(0.0036225491f * (_slider.value - 51000) + 627);
                }
                // For the fourth resource, the get column's price cell shows the rate as amount
                // per cost. For example, 100 costs (int)(0.0467*90+1)=5, shown as 20/1.
                _price[getRes].text = (int)(_slider.value / price) + "/1";
            }
            _sliderVal.text = price.ToString();
            _bonusVal.text = ((int)_slider.value).ToString();
        }
    }

    /// <summary>
    /// Turns a total cost for val units into a per-unit price. For the fourth resource, below 91
    /// the cost is 1, then the linear parts follow, with a slightly different first slope. For
    /// example, 1000 costs (int)(0.047377*910+1)=44, giving 0.044. For other resources the
    /// truncated cost is divided back by val.
    /// </summary>
    private float GetPriceForValue(int val)
    {
        int price = (int)(val * _curPrice);

        if (giveRes == 3)
        {
            if (val < 91)
            {
                price = 1;
            }
            else if (val < 6001)
            {
                price = (int)(0.047377326f * (val - 90) + 1);
            }
            else if (val < 51001)
            {
                price = (int)(0.007688889f * (val - 6000) + 281);
            }
            else
            {
                price = (int)(0.0036225491f * (val - 51000) + 627);
            }
        }
        return (float)price / val;
    }

}
