// Stand-in for UnityEngine.UI: Text, Image, Button, Toggle, Dropdown and GridLayoutGroup (state only, nothing drawn).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        string textField = "";

        public virtual string text
        {
            get { return textField; }
            set { textField = value; }
        }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        /// <summary>
        /// Not clamped in this stub; the real Image clamps fillAmount to 0–1.
        /// </summary>
        public float fillAmount { get; set; } = 1f;
    }


    public class Button : UIBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : UIBehaviour
    {
        public bool isOn { get; set; }
    }

    public class Dropdown : UIBehaviour
    {
        public List<string> options { get; set; } = new List<string>();
        /// <summary>
        /// Stored as given in this stub; the real Dropdown clamps value to the option range and
        /// raises onValueChanged.
        /// </summary>
        public int value { get; set; }

        public void AddOptions(List<string> newOptions)
        {
            options.AddRange(newOptions);
        }

        public void ClearOptions()
        {
            options.Clear();
        }
    }

    public class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        // Lays its children out each frame in one column of 100-unit cells (their places are read).
        void Update()
        {
            for (int i = 0; i < transform.childCount; i++)
                transform.GetChild(i).localPosition = new Vector3(0f, -100f * i, 0f);
        }
    }
}
