/*
 * Every visual change goes through ShowEffects, which colours this object's renderer and its
 * listed children and can tween their scale. Presses come from Unity's mouse callbacks, though
 * Press can also be called directly from code.
 */
using UnityEngine;

namespace Pelravo.Gaming.Engine
{
    /// <summary>
    /// A pressable object: pressed, it shows its pressed effects; released over it, it plays its
    /// sound and calls its Event's Function by name on the Receiver (this object when none is set),
    /// passing its EventData, then shows its normal effects again. Disabled, it shows its disabled
    /// effects and ignores presses.
    /// </summary>
    public class _Button : MonoBehaviour
    {
        public ButtonEvent Event;
        public GameObject Receiver;
        public ButtonEffects NormalEffects = new ButtonEffects();
        public ButtonEffects PressedEffects = new ButtonEffects();
        public ButtonEffects DisabledEffects = new ButtonEffects(true);
        [SerializeField]
        private bool isDisabled;

        /// <summary>
        /// Setting through this property also applies the matching effects at once; changing the
        /// serialized field alone changes no visuals.
        /// </summary>
        public bool IsDisabled
        {
            get { return isDisabled; }
            set
            {
                isDisabled = value;
                ShowEffects(isDisabled ? DisabledEffects : NormalEffects);
            }
        }

        void OnMouseDown()
        {
            if (!isDisabled)
                ShowEffects(PressedEffects);
        }

        void OnMouseUpAsButton()
        {
            if (isDisabled)
                return;
            // Normal effects are shown before Press, so a receiver that disables the button in its
            // handler leaves the disabled look in place.
            ShowEffects(NormalEffects);
            Press();
        }

        public void Press()
        {
            // Press repeats the disabled check because it can be called directly, not only from a
            // mouse release.
            if (isDisabled || Event == null || string.IsNullOrEmpty(Event.Function))
                return;
            // A negative clip number means no sound.
            if (Event.IsSound && Event.SFXClipNo >= 0)
                SoundManager.Inst.PlaySFX(Event.SFXClipNo);
            // EventData is created once and reused, and Sender and Container are overwritten on
            // every press.
            if (Event.EventData == null)
                Event.EventData = new ButtonEventArgs();
            Event.EventData.Sender = this;
            // DontRequireReceiver means a Function name with no matching method does nothing and
            // raises no error.
            Event.EventData.Container = gameObject;
            (Receiver != null ? Receiver : gameObject).SendMessage(Event.Function, Event.EventData, SendMessageOptions.DontRequireReceiver);
        }

        void ShowEffects(ButtonEffects effects)
        {
            if (effects == null)
                return;
            Renderer r = GetComponent<Renderer>();
            if (r != null)
            {
                r.material.color = effects.Color;
                // The colour is always applied, but a null texture keeps whatever texture the
                // material already has.
                if (effects.Texture != null)
                    r.material.mainTexture = effects.Texture;
            }
            // ignoretimescale lets the scale tween run even while Time.timeScale is 0.
            if (effects.isScale)
                iTween.ScaleTo(gameObject, iTween.Hash("scale", effects.scale, "time", effects.ScaleTime, "ignoretimescale", true));
            if (effects.ChildObjects == null)
                return;
            foreach (ButtonChildEffect child in effects.ChildObjects)
            {
                if (child == null || child.Child == null)
                    continue;
                Renderer cr = child.Child.GetComponent<Renderer>();
                if (cr != null)
                {
                    cr.material.color = child.Color;
                    if (child.Texture != null)
                        cr.material.mainTexture = child.Texture;
                }
                if (child.isScale)
                    iTween.ScaleTo(child.Child, iTween.Hash("scale", child.scale, "time", child.ScaleTime, "ignoretimescale", true));
            }
        }
    }
}
