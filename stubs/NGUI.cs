// Stand-in for NGUI widgets: plain data holders, called members only.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;
    public int width;
    public int height;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public string spriteName;
    public UIAtlas atlas;
    public float fillAmount = 1f;
}

public class UIAtlas : MonoBehaviour
{
}

public class UITweener : MonoBehaviour
{
    public bool isPlaying;

    public void Play()
    {
        // Only sets the flag; NGUI's UITweener also starts animating.
        isPlaying = true;
    }
}

public class UIEventTrigger : MonoBehaviour
{
}
