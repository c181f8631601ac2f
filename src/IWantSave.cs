/*
 * Base for objects that load and save their state as a JSONNode.
 */
using utils;

public abstract class IWantSave {
    public string WanterName { get; protected set; }
    public abstract void Load(JSONNode data);
    public abstract void Save(JSONNode data);
}
