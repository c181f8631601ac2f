/*
 * Overlay for buying another worker. OnShow reads the next worker's price from
 * DataStorage.Constants and shows the worker count out of four, and the skull button buys at the
 * displayed price.
 */
using UnityEngine;
using UnityEngine.UI;

internal class WorkerWindow : GuiScreen
{
	private Text _price;

	private Text _count;

	public WorkerWindow()
	{
		base.IsOver = true;
	}

	protected override void OnStart()
	{
		base.OnStart();
		_price = GetChild<Text>("txt_real");
		_count = GetChild<Text>("txt_worker_val");
	}

	public override void OnShow()
	{
		base.OnShow();
		// Island camera dragging is turned off when this window is shown.
		Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
		if (DataStorage.UserRes.Workers == 1)
		{
			_price.text = DataStorage.Constants["WorkerPrice2"];
		}
		else if (DataStorage.UserRes.Workers == 2)
		{
			_price.text = DataStorage.Constants["WorkerPrice3"];
		}
		else if (DataStorage.UserRes.Workers == 3)
		{
			_price.text = DataStorage.Constants["WorkerPrice4"];
		}
		_count.text = DataStorage.UserRes.Workers + "/4";
	}

	public override void OnBtnClick(Button btn)
	{
		if (btn.name == "btn_skull")
		{
			// The price is parsed back from the label text, so the amount charged is the one
			// shown.
			int num = Helper.Parse(_price.text);
			if (num > DataStorage.UserRes.Real)
			{
				MessagesController.ShowNotEnoughtForPrice(0, 0, 0, num);
				return;
			}
			new CmdBuyWorker(num).DoIt();
			// At four workers the window closes; otherwise OnShow refreshes the price and the
			// count.
			if (DataStorage.UserRes.Workers >= 4)
			{
				_manager.MoveScreenBack();
			}
			else
			{
				OnShow();
			}
		}
		else
		{
			base.OnBtnClick(btn);
		}
	}
}
