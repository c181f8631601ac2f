/*
 * Once shown, it counts Update frames. On the second frame it tells the screen manager to clean up
 * and drops it. On the fifth it stores the tag in MainGui.LoadScene and loads the Loading scene.
 */
using UnityEngine;

class LoadingBattle : GuiScreen
{
    private bool _started;
    private int _mode;

    public LoadingBattle()
    {
        
    }

    public override void OnShow()
    {
        base.OnShow();
        _mode = 0;
        _started = true;
    }

    void Update()
    {
        if (!_started)
            return;

        if (_mode == 1)
        {
            if (_manager != null)
            {
                Helper.Log("cleanup manager");
                _manager.DoCleanup();
                _manager = null;
            } 
        }

        if (_mode == 4)
        {
            Helper.Log("loading: " + _showTag);
            MainGui.LoadScene = _showTag;
            Application.LoadLevel("Loading");
        }
        _mode++;
    }
}
