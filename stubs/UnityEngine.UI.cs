// Stand-in for Unity's UI (UnityEngine.UI): texts, images, sliders and canvases keep the values
// the scripts set; the host's screen shows them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        float fill = 1f;

        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class Slider : Behaviour
    {
        public class SliderEvent
        {
            readonly List<Action<float>> listeners = new List<Action<float>>();

            public void AddListener(Action<float> call) { listeners.Add(call); }

            /// <summary>A listener's exception is logged and the others still run, as in Unity.</summary>
            internal void Invoke(float value)
            {
                foreach (Action<float> call in listeners.ToArray())
                {
                    try
                    {
                        call(value);
                    }
                    catch (Exception e)
                    {
                        Engine.Log("exception", "onValueChanged: " + e.GetType().Name + ": " + e.Message);
                    }
                }
            }
        }

        public float minValue = 0f;
        public float maxValue = 1f;
        [NonSerialized] public readonly SliderEvent onValueChanged = new SliderEvent();
        float current;

        /// <summary>A change calls the listeners, as the scene's OnValueChanged wiring would.</summary>
        public float value
        {
            get { return current; }
            set
            {
                float v = Math.Clamp(value, minValue, maxValue);
                if (v == current)
                    return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
