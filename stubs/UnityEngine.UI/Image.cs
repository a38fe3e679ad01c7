// Stand-in for UnityEngine.UI.Image (Unity UI): sprite and fill as plain state; its preferred size is the sprite's.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private int m_FillOrigin;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public int fillOrigin
        {
            get { return m_FillOrigin; }
            set { m_FillOrigin = value; }
        }

        /// <summary>The sprite's size in pixels; 0 without a sprite.</summary>
        public virtual float preferredWidth
        {
            get { return sprite != null && sprite.texture != null ? sprite.texture.width : 0f; }
        }

        public virtual float preferredHeight
        {
            get { return sprite != null && sprite.texture != null ? sprite.texture.height : 0f; }
        }
    }
}
