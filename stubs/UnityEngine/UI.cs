// A plain stand-in for the Unity engine's UI components, not the engine: only the members the game's
// scripts call; nothing is drawn or laid out.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI {
    public class Image : Component {
        public Sprite sprite;
    }

    public class Text : Component {
        public string text;
    }

    public class Button : Component {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent {
            List<Action> listeners = new List<Action>();

            public void AddListener(Action call) {
                listeners.Add(call);
            }

            public void Invoke() {
                foreach (Action call in listeners.ToArray()) {
                    call();
                }
            }
        }
    }

    public class GridLayoutGroup : Component {
        public enum Constraint { Flexible, FixedColumnCount }

        public Constraint constraint;

        public int constraintCount;
    }
}
