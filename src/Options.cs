/*
 * Player settings kept as a lazily created singleton. On construction it registers with Saver
 * under the name "options". Load and Save copy each field to and from a JSON node under fixed
 * keys, and Load falls back to defaults when a key is absent.
 */
using UnityEngine;

public class Options : IWantSave 
{
	#region Params

	private static Options _instance; 
	public bool SoundsOn = true;
	public bool MusicOn = true;
	public bool NotifsOn = true;

	public int Sfx = 2;

	public int Division = 1;

	public string DeviceId = string.Empty;

	public string Lang = "ru";

	#endregion params

	#region Singleton

	public Options ()
	{
		// Any new Options becomes the current instance, including ones not created by the getter.
		Instance = this;
		
		WanterName = "options";
		Saver.Instance.AddWanter(this);
	}
	
	public static Options Instance {
		get {
			if(_instance == null)
			{
				// The constructor already assigns _instance, so this assignment only repeats it.
				_instance = new Options ();
			}
			return _instance;
		}
		
		private set {
			_instance = value;
		}
	}

#endregion Singleton

	#region save/load
		
	public override void Load (utils.JSONNode data)
	{
			SoundsOn = data.GetBool("sound", true);
			MusicOn = data.GetBool("music", true);
			NotifsOn = data.GetBool("notifs", true);

			Sfx = data.GetInt("sfx",1);

			Division = data.GetInt("division",1);

			DeviceId = data.GetKey("device", string.Empty);

			Lang = data.GetKey("lang", "ru");
	}
		
	public override void Save (utils.JSONNode data)
	{
			data.Add ("sound", SoundsOn);
			data.Add ("music", MusicOn);
			data.Add ("notifs", NotifsOn);

			data.Add("sfx", Sfx);

			data.Add("division", Division);

			data.Add("device", DeviceId);

			data.Add ("lang", Lang);
	}
		
	#endregion save/load
}
