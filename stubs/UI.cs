// Stand-in for Unity's UI: Image, Text, Button and Toggle hold their state; the host presses the buttons.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Listeners run in the order added, and adding one during Invoke makes List.ForEach throw in
    /// this stub, whereas Unity's UnityEvent defers it to the next Invoke.
    /// </summary>
    public class UnityEvent
    {
        private readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            listeners.ForEach(l => l());
        }
    }

    public class UnityEvent<T>
    {
        private readonly List<Action<T>> listeners = new List<Action<T>>();

        public void AddListener(Action<T> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T value)
        {
            listeners.ForEach(l => l(value));
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Behaviour
    {
        private bool value;

        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        // A change calls onValueChanged, as in Unity.
        public bool isOn
        {
            get { return value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}
