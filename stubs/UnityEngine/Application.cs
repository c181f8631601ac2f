// Stands in for the engine's Application: scene loads and quitting, carried out by the Engine loop.
namespace UnityEngine
{
    public static class Application
    {
        public static int loadedLevel { get; internal set; }

        // Loads at the end of the frame, as the engine does.
        public static void LoadLevel(string name)
        {
            Engine.PendingScene = name;
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }
}
