/*
 * Rescales a GUITexture's pixel inset, laid out for a 480 by 320 screen, to the current screen
 * each time the component is enabled. Every rescale starts from the inset captured in Awake, so
 * repeated enables don't compound.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class GUITextureAutoResize : MonoBehaviour
{
	private GUITexture guiTextureComponent;
	private float horizontalAspectRatio;
	private float verticalAspectRatio;
	private Rect initialPixelInset;
	public bool ignoreHorizontalAspectRatio = true;
	
	void Awake ()
	{
		guiTextureComponent = (GUITexture)gameObject.GetComponent(typeof(GUITexture));
		
		initialPixelInset = guiTextureComponent.pixelInset;
	}
	
	void OnEnable()
	{
		horizontalAspectRatio = Screen.width / (float)480 ;
		verticalAspectRatio = Screen.height / (float)320 ;
		
		if(ignoreHorizontalAspectRatio)
		{
			// Each edge is scaled by its own axis ratio: at 960x640 both ratios are 2, so an inset
			// of (10, 20, 50, 30) becomes (20, 40, 100, 60).
			guiTextureComponent.pixelInset = new Rect(initialPixelInset.xMin * horizontalAspectRatio, initialPixelInset.yMin * verticalAspectRatio
				, initialPixelInset.width * horizontalAspectRatio, initialPixelInset.height * verticalAspectRatio);
		}
		else
		{
			// The width follows the vertical ratio and x is shifted back by half the overflow to
			// stay centred: at 1136x640 a 480-wide inset at x 0 becomes 960 wide at x 88.
			float horizontalScale = initialPixelInset.width * verticalAspectRatio;
			guiTextureComponent.pixelInset = new Rect(initialPixelInset.xMin * verticalAspectRatio - ((horizontalScale - Screen.width) / 2), initialPixelInset.yMin * verticalAspectRatio
				, horizontalScale, initialPixelInset.height * verticalAspectRatio);
		}
	}
}
