// Plain stand-in for the Unity engine (UnityEngine.UI): ScrollRect moving its content. Not Unity's code; written from how src/ calls it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField]
        private RectTransform m_Content;

        private float _verticalNormalizedPosition = 1f;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public float verticalNormalizedPosition
        {
            get { return _verticalNormalizedPosition; }
            set
            {
                _verticalNormalizedPosition = value;
                float hidden = Mathf.Max(0f, m_Content.rect.height - ((RectTransform)transform).rect.height);
                m_Content.anchoredPosition = new Vector2(m_Content.anchoredPosition.x, (1f - value) * hidden);
            }
        }
    }
}
