// A plain stand-in for the Unity engine: UI, scenes and video, as plain state that the frame loop
// drives.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        // The host registers each scene's builder, in build-index order.
        public static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static Scene active;
        internal static int? pending;

        public static void LoadScene(string sceneName) => LoadScene(scenes.FindIndex(s => s.name == sceneName));

        // Within a frame the scene changes at its end; between frames, at once.
        public static void LoadScene(int sceneBuildIndex)
        {
            if (Engine.inFrame)
                pending = sceneBuildIndex;
            else
                Engine.Load(sceneBuildIndex);
        }

        public static Scene GetActiveScene() => active;
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length;
    }

    // Plays its clip as frames pass, then raises loopPointReached at its end.
    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public VideoClip clip;
        public double time;
        public event EventHandler loopPointReached;

        void Update()
        {
            if (clip == null || time >= clip.length)
                return;
            time += Time.deltaTime;
            if (time >= clip.length)
                loopPointReached?.Invoke(this);
        }
    }
}
