// A stand-in for the Unity engine: assets and the built-in components, with no rendering, sound as
// text, plain physics and animation.
using System;
using System.Collections.Generic;

namespace UnityEngine {

    // A blank placeholder image
    public class Sprite : Object {
        public Sprite(string name) {
            this.name = name;
        }
    }

    // A blank placeholder sound
    public class AudioClip : Object {
        public AudioClip(string name) {
            this.name = name;
        }
    }

    public class SpriteRenderer : Component {

        public Sprite sprite;
        public Color color = Color.white;

        internal override string State() {
            return "SpriteRenderer" + Engine.Named(sprite) + " " + color;
        }
    }

    public class Animator : Behaviour {

        // Animation events: a trigger's clip calls this method on the object's scripts
        public Dictionary<string, string> events = new Dictionary<string, string>();
        public string lastTrigger;
        private Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public bool GetBool(string name) {
            return bools.GetValueOrDefault(name);
        }

        public void SetBool(string name, bool value) {
            bools[name] = value;
        }

        // The clip's event reaches the scripts on the next frame
        public void SetTrigger(string name) {
            lastTrigger = name;
            if (events.TryGetValue(name, out string method)) {
                Engine.events.Add((gameObject, method));
            }
        }

        internal override void Cloned() {
            bools = new Dictionary<string, bool>(bools);
        }

        internal override string State() {
            string state = "Animator";
            foreach (KeyValuePair<string, bool> pair in bools) {
                state += " " + pair.Key + "=" + pair.Value;
            }
            return state + " trigger=" + lastTrigger;
        }
    }

    public class AudioSource : Behaviour {

        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play() {
            isPlaying = true;
        }

        public void Stop() {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip sound) {
            Console.WriteLine("sound: " + sound?.name);
        }

        internal override string State() {
            return "AudioSource" + Engine.Named(clip) + (isPlaying ? " playing" : " stopped");
        }
    }

    public class Rigidbody2D : Component {

        // A force acts for one physics step of 0.02 s on a mass of 1; no gravity
        private const float Step = 0.02f;
        public Vector2 velocity;
        public float angularVelocity;
        public float rotation;

        public void AddForce(Vector2 force) {
            velocity = new Vector2(velocity.x + force.x * Step, velocity.y + force.y * Step);
        }

        public void AddTorque(float torque) {
            angularVelocity += torque * Step;
        }
    }

    public class Collider2D : Component {
        public float radius = 0.5f;
    }
}
