// Stand-in for Unity's UI modules (UnityEngine.UI and TextMesh Pro): the UI components as plain
// holders of what the mod sets, and DefaultControls building a button as Unity does.
using UnityEngine.Events;

namespace UnityEngine.UI {
  public class UIBehaviour : MonoBehaviour { }

  public class Graphic : UIBehaviour {
    public Color color = Color.white;
    public RectTransform rectTransform => transform as RectTransform;
  }

  public class Image : Graphic {
    public Sprite sprite;
  }

  public class Text : Graphic {
    public string text = "";
    public Font font;
    public int fontSize = 14;
    public TextAnchor alignment;
  }

  public class Outline : UIBehaviour {
    public Color effectColor = Color.black;
  }

  public struct SpriteState {
    public Sprite highlightedSprite;
  }

  public class Selectable : UIBehaviour {
    public enum Transition { None, ColorTint, SpriteSwap, Animation }
    public Transition transition = Transition.ColorTint;
    public SpriteState spriteState;
    public Image image;
  }

  public class Button : Selectable {
    public class ButtonClickedEvent : UnityEvent { }
    public ButtonClickedEvent onClick { get; } = new();
  }

  public class Toggle : Selectable {
    public bool isOn;
  }

  public static class DefaultControls {
    public struct Resources { }

    /// <summary>
    /// The resources argument is ignored here, so the button's Image gets no sprite, unlike Unity,
    /// which assigns resources.standard to it.
    /// </summary>
    public static GameObject CreateButton(Resources resources) {
      var button = new GameObject("Button");
      Image image = button.AddComponent<Image>();
      button.AddComponent<Button>().image = image;
      var label = new GameObject("Text");
      label.AddComponent<Text>().text = "Button";
      label.transform.SetParent(button.transform, false);
      return button;
    }
  }
}

namespace TMPro {
  public class TMP_Text : UnityEngine.UI.Graphic {
    public string text = "";
    public float fontSize = 14f;
  }

  public class TextMeshProUGUI : TMP_Text { }
}
