/*
 * Holds serializable data the Unity inspector uses to configure buttons: the function a press
 * calls and the data it passes, whether and which sound it plays, and the visual changes applied
 * to the button and its child objects. The classes carry no behaviour beyond constructors that
 * choose default colours.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Pelravo.Gaming.Engine
{
    [System.Serializable]
    public class ButtonEvent
    {
        public bool IsSound;
        public string Function = string.Empty;   // the method to call
        public ButtonEventArgs EventData;
        /// <summary>
        /// The -1 default lies outside any zero-based clip index.
        /// </summary>
        public int SFXClipNo=-1;
    }

    [System.Serializable]
    public class ButtonEventArgs
    {
        /// <summary>
        /// Chains to the full constructor, so a default instance has no sender or container and an
        /// empty Data string.
        /// </summary>
        public ButtonEventArgs() : this(null, string.Empty, null) { }

        public ButtonEventArgs(Component sender, string data, GameObject container)
        {
            Sender = sender;
            Data = data;
            Container = container;
        }
        public GameObject ExtraGameObject;
        public string Data;
        /// <summary>
        /// Sender and Container are hidden from the inspector, so they hold only what code assigns.
        /// </summary>
        [HideInInspector]
        public Component Sender;
        [HideInInspector]
        public GameObject Container;
    }

    [System.Serializable]
    public class ButtonEffects
    {
        public Mesh Mesh;
        public Texture Texture;
        public Color Color;

        public bool isScale;
        public float ScaleTime;
        public Vector3 scale;
        public List<ButtonChildEffect> ChildObjects;
        private bool isDisable;
        public ButtonEffects() : this(false) { }
        public ButtonEffects(bool disable)
        {
            // An enabled effect gets opaque white, a disabled one half-grey at half alpha.
            isDisable = disable;
            if (!isDisable)
            {
                Color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                Color = new Color(.5f, .5f, .5f, .5f);
            }
        }

        /// <summary>
        /// This constructor does not chain, so isDisable keeps its default false.
        /// </summary>
        public ButtonEffects(Color mainColor)
        {
            Color = mainColor;
        }
    }
    [System.Serializable]
	public class ButtonChildEffect
	{
        public Texture Texture;
        public bool isScale;
        public float ScaleTime;
        public Vector3 scale;
        public Mesh Mesh;
        public GameObject Child;

        private bool isDisable;
        public ButtonChildEffect() : this(false) { }
        /// <summary>
        /// This initializer runs before every constructor body; the Color-taking constructor then
        /// overwrites it with mainColor, and the bool constructor resets it to white or grey.
        /// </summary>
        public Color Color = new Color(1f, 1f, 1f, 1f);
        
        public ButtonChildEffect(bool disable)
        {
            isDisable = disable;
            if (!isDisable)
            {
                Color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                Color = new Color(.5f, .5f, .5f, .5f);
            }
        }
        public ButtonChildEffect(Color mainColor)
        {
            Color = mainColor;
        }
	}
}
