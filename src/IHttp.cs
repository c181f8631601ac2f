/*
 * A receiver that gets a Unity WWW request through LoadComplete.
 */
using UnityEngine;

public interface IHttp {
	void LoadComplete (WWW request);
}
