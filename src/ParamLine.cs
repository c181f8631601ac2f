/*
 * Binds a UI row to its name text, icon image and value text, which the constructor looks up as
 * children of the view by name. Each Setup overload fills only the parts that were found. The
 * Visible property shows or hides the whole row.
 */
using UnityEngine;
using UnityEngine.UI;

internal class ParamLine {
  private readonly GameObject _view;
  private readonly Text _name;
  private readonly Image _icon;
  private readonly Text _val;

  public ParamLine(GameObject view) {
    this._view = view;
    this._name = Helper.GetChild<Text>(this._view, "txt_name");
    this._val = Helper.GetChild<Text>(this._view, "txt_val");
    this._icon = Helper.GetChild<Image>(this._view, "icon");
  }

  public void Setup(string nameKey, string icon, string val) {
    if (this._name != null)
      this._name.text = StaticData.Language.Get(nameKey);
    if (this._icon != null)
      this._icon.sprite = ResourcesStorage.GetSprite("GUI/Pictograms/" + icon);
    if (this._val == null)
      return;
    this._val.text = val;
  }

  /// <summary>
  /// Unlike the other overloads, this one puts nameKey into the name text as given, without a
  /// language lookup.
  /// </summary>
  public void Setup(string nameKey, string icon) {
    if (this._name != null)
      this._name.text = nameKey;
    if (this._icon == null)
      return;
    this._icon.sprite = ResourcesStorage.GetSprite("GUI/Pictograms/" + icon);
  }

  public void Setup(string nameKey) {
    if (this._name == null)
      return;
    this._name.text = StaticData.Language.Get(nameKey);
  }

  public bool Visible {
    get { return this._view.activeSelf; }
    set { this._view.SetActive(value); }
  }
}
