// Stand-in for the Unity engine: TextMesh, GUIElement, GUIText, GUITexture, Font.
namespace UnityEngine
{
	public sealed class Font : Object
	{
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
	}

	public class GUIElement : Behaviour
	{
		// Screen rect (bottom-up pixels): position in viewport units, localScale of the screen size, plus pixelInset.
		internal Rect ScreenRect(Rect inset)
		{
			Vector3 p = transform.position, s = transform.localScale;
			float w = s.x * Screen.width, h = s.y * Screen.height;
			return new Rect(p.x * Screen.width - w / 2 + inset.x, p.y * Screen.height - h / 2 + inset.y, w + inset.width, h + inset.height);
		}

		public virtual Rect GetScreenRect() { return ScreenRect(new Rect()); }

		public bool HitTest(Vector3 screenPosition) { return enabled && GetScreenRect().Contains(screenPosition); }
	}

	public sealed class GUIText : GUIElement
	{
		Material m_Material;

		public string text = "";

		public Material material
		{
			get { return m_Material ?? (m_Material = new Material((Shader)null) { name = "Font Material" }); }
			set { m_Material = value; }
		}
	}

	public sealed class GUITexture : GUIElement
	{
		public Rect pixelInset;
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

		public override Rect GetScreenRect() { return ScreenRect(pixelInset); }
	}
}
