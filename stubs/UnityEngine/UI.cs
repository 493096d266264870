// A stand-in for the Unity engine: the UI and scene management that the game calls.
using System;

namespace UnityEngine.UI {

    public class Text : Behaviour {

        public string text = "";

        internal override string State() {
            return "Text \"" + text + "\"";
        }
    }

    public class Image : Behaviour {

        public Sprite sprite;
        public Color color = Color.white;

        internal override string State() {
            return "Image" + Engine.Named(sprite) + " " + color + (enabled ? " on" : " off");
        }
    }

    public class Slider : Behaviour {

        /// <summary>
        /// Not clamped here; Unity keeps a slider's value between its minimum and maximum.
        /// </summary>
        public float value;

        internal override string State() {
            return "Slider " + Engine.Show(value);
        }
    }
}

namespace UnityEngine.SceneManagement {

    public struct Scene {
        public int buildIndex;
        public string name;
    }

    // A load takes effect at the end of the frame
    public static class SceneManager {

        public static void LoadScene(string sceneName) {
            int index = Engine.scenes.FindIndex(s => s.name == sceneName);
            if (index < 0) {
                // An unknown name throws here; Unity logs an error and loads nothing.
                throw new ArgumentException("Scene '" + sceneName + "' is not in the build");
            }
            LoadScene(index);
        }

        public static void LoadScene(int sceneBuildIndex) {
            Engine.next = sceneBuildIndex;
        }

        public static Scene GetActiveScene() {
            return new Scene { buildIndex = Engine.active, name = Engine.scenes[Engine.active].name };
        }
    }
}
