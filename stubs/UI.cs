// Plain stand-in for the engine's UI and text packages, written from the callers in src/: what
// the scripts read and set, nothing drawn.
namespace UnityEngine.UI
{
    public class Graphic : Component
    {
        public Color color;
    }

    public class Image : Graphic { }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text;
    }
}

// Only so that gameManager.cs's `using UnityEngine.Rendering;` compiles
namespace UnityEngine.Rendering { }
