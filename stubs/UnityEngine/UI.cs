// Stand-in for UnityEngine.UI and TextMeshPro; not the real packages. Nothing is drawn: the
// components keep their values.
using System.Globalization;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        private float _fillAmount = 1f;
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    /// <summary>A slider over the default 0..1 range.</summary>
    public class Slider : Behaviour
    {
        public class SliderEvent : UnityEvent<float> { }

        private float _value;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get => _value;
            set
            {
                float old = _value;
                SetValueWithoutNotify(value);
                if (_value != old) onValueChanged.Invoke(_value);
            }
        }

        public void SetValueWithoutNotify(float input) => _value = Mathf.Clamp01(input);
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public void SetText(string sourceText) => text = sourceText;
        /// <summary>
        /// Only a literal {0} is replaced; TextMeshPro also formats forms like {0:2}.
        /// </summary>
        public void SetText(string sourceText, float arg0) => text = sourceText.Replace("{0}", arg0.ToString(CultureInfo.InvariantCulture));
    }

    public class TextMeshProUGUI : TMP_Text { }
}
